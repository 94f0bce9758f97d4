/*
 * Holds global gameplay rules in a singleton that survives scene loads: gravity direction, jump
 * permissions, allowed movement direction, text colour inversion and camera jump mode. Awake keeps
 * the first instance and destroys later copies, so rules set in one scene remain in force in the
 * next until something changes them. Player reads these rules every frame. UseNormalGravity writes
 * the global Physics2D.gravity and needs Player.Instance to exist.
 */
using UnityEngine;
using UnityEngine.UI;

public enum MovementDirection
{
    BothWays,
    OnlyRight,
    OnlyLeft,
    NoWays
}

public class RuleManager : MonoBehaviour
{
    public static RuleManager prefab;
    private static RuleManager _instance;
    public static RuleManager Instance
    {
        get
        {
            if( _instance == null )
            {
                Debug.LogError( "No rule manager found!!! Add the RuleManager prefab to the scene." );
            }

            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    #region RULES
    private bool _cameraInstantJump = false;

    private bool _alwaysJump = false;

    /// <summary>
    /// Defaults to BothWays, the first enum member.
    /// </summary>
    private MovementDirection _currentMovementDirection;

    private bool _textColorInverted = false;

    // Regular gravity vector.
    private bool _isUsingNormalGravity = true;
    private Vector2 _gravity = new Vector2(0, -9.81f);

    // Gravity vector inverted.
    private Vector2 _reverseGravity = new Vector2( 0, 9.81f );

    // Can the player jump?
    private bool _canJump = true;
    #endregion

    void Awake()
    {
        // A later copy destroys its whole game object, including any other components on it.
        if( _instance != null )
        {
            Destroy( this.gameObject );
        }
        else
        {
            DontDestroyOnLoad( this.gameObject );
            _instance = this;
        }
    }

    /// <summary>
    /// Decides which gravity to use.
    /// </summary>
    /// <param name="useNormalGravity">If set to <c>true</c> use normal gravity.</param>
    public void UseNormalGravity( bool useNormalGravity )
    {
        _isUsingNormalGravity = useNormalGravity;

        // This changes gravity for every 2D body in the scene, not only the player.
        Physics2D.gravity = useNormalGravity ? _gravity : _reverseGravity;
        // With no player present, Instance logs an error and this call throws.
        Player.Instance.SetPlayerHorizontalFlip( !_isUsingNormalGravity );
    }

    public void SetCanJump( bool canJump )
    {
        _canJump = canJump;
    }

    public void SetAlwaysJump( bool alwaysJump )
    {
        _alwaysJump = alwaysJump;
    }

    public bool IsUsingNormalGravity
    {
        get { return _isUsingNormalGravity; }
    }

    public bool CanJump
    {
        get { return _canJump; }
    }

    public bool ShouldAlwaysJump
    {
        get { return _alwaysJump; }
    }

    public MovementDirection GetMovementDirection { get { return _currentMovementDirection; } }

    public void SetMovementDirection(MovementDirection direction)
    {
        Debug.Log("Set direction: " + direction);
        _currentMovementDirection = direction;
    }

    public void SetTextColorInverted(bool inverted)
    {
        _textColorInverted = inverted;
    }

    public bool TextColorInverted { get { return _textColorInverted; } }

    public void SetCameraInstantJump(bool InstaJump)
    {
        _cameraInstantJump = InstaJump;
    }

    public bool CameraInstantJump { get { return _cameraInstantJump; } }
}
