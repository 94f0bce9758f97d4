/*
 * Controls the one player object. Update reads horizontal input, applies RuleManager direction
 * limits, sets facing through the scale and queues a jump. FixedUpdate applies the jump force,
 * reversed under flipped gravity, and writes the horizontal velocity. Collision callbacks track
 * the grounded state using a contact normal whose expected sign depends on the gravity rule. Awake
 * sets the static Instance, which RuleManager uses to flip the sprite.
 */
using UnityEngine;
using Anima2D;
using FMODUnity;

public enum HealthLevel
{
    Full,
    Medium,
    Low
}

public class Player : MonoBehaviour
{
    // We are using a Singleton pattern.
    // This makes the component accessible through the whole game.

    private static Player _instance;
    /// <summary>
    /// When no player has run Awake, this logs an error and still returns null.
    /// </summary>
    public static Player Instance
    {
        get
        {
            if( _instance == null )
            {
                Debug.LogError( "No player found!!! Add the Player prefab to the scene." );
            }

            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    [SerializeField]
    private Vector2 _normalJump;

    [SerializeField]
    private float _speed;

    [SerializeField]
    private SpriteMeshInstance _visorSide;

    [SerializeField]
    private Animator _playerAnimator;

    [SerializeField]
    private Color _fullHealthColor;

    [SerializeField]
    private Color _mediumHealthColor;

    [SerializeField]
    private Color _lowHealthColor;

    [EventRef]
    public string _jumpAudioPath;

    /// <summary>
    /// Set by TriggerJump from Update or from a collision, and consumed in FixedUpdate so the force
    /// is added during a physics step.
    /// </summary>
    private bool _fireJumpTrigger;

    private bool _isGrounded;

    private float _inputValue;

    private Rigidbody2D _rigidbody2D;

    private CircleCollider2D _playerCollider;

    private ContactPoint2D[] _contactPoints;

    private SpriteRenderer _spriteRenderer;

    private Vector2 _movementVector;

    /// <summary>
    /// _playerScale is what Update writes to localScale each frame: magnitude 0.1, the x sign gives
    /// facing and the y sign gives flipped gravity.
    /// </summary>
    private Vector3 _normalScale, _inverseScale, _playerScale;    

    void Awake()
    {
        _instance = this;

        _rigidbody2D = GetComponent<Rigidbody2D>();
        _playerCollider = GetComponent<CircleCollider2D>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _contactPoints = new ContactPoint2D[1];
        _movementVector = Vector2.zero;
        // From the first Update on, this replaces the prefab's local scale with 0.1 on every axis.
        _playerScale = Vector3.one * 0.1f;
    }

    void Start()
    {
        SetHealthLevel( HealthLevel.Full );

        _normalScale = transform.localScale;
        _inverseScale = _normalScale;
        _inverseScale.x *= -1;
    }

    void Update()
    {
        // The axis value (-1..1) is scaled by _speed and the frame time. For example, axis 1 ×
        // _speed 300 × deltaTime 0.02 gives 6, which FixedUpdate uses as the horizontal velocity.
        _inputValue = Input.GetAxis( "Horizontal" ) * _speed * Time.deltaTime;
        
        // Facing is updated before the direction rules zero the input, so a blocked player still
        // turns toward the key pressed.
        if( _inputValue != 0 )
        {
            _playerScale.x = _inputValue < 0 ? -0.1f : 0.1f;
        }

        if (RuleManager.Instance.GetMovementDirection == MovementDirection.OnlyRight)
        {
            if (_inputValue <= 0)
            {
                _inputValue = 0;
            }
        }
        else if (RuleManager.Instance.GetMovementDirection == MovementDirection.OnlyLeft)
        {
            if (_inputValue >= 0)
            {
                _inputValue = 0;
            }
        }
        else if (RuleManager.Instance.GetMovementDirection == MovementDirection.NoWays)
        {
            _inputValue = 0;
        }
        
        transform.localScale = _playerScale;
        
        _playerAnimator.SetFloat( "Move", Mathf.Abs( _movementVector.x ) );

        // A jump needs the CanJump rule, a Space press in this frame and a grounded player.
        if( RuleManager.Instance.CanJump  && Input.GetKeyDown( KeyCode.Space ) && _isGrounded )
        {
            TriggerJump();
        }

        if( Input.GetKeyDown( KeyCode.Escape ) )
        {
            Application.Quit();
        }
    }

    void FixedUpdate()
    {
        // Grounded is checked again here because a collision exit may have cleared it since
        // Update.
        if( _fireJumpTrigger && _isGrounded )
        {
            _fireJumpTrigger = false;

            if( RuleManager.Instance.IsUsingNormalGravity )
            {
                _rigidbody2D.AddForce( _normalJump );
            }
            else
            {
                // Under reversed gravity the jump force points the other way.
                _rigidbody2D.AddForce( _normalJump * -1 );
            }            

            _playerAnimator.SetBool( "Jumping", true );
            RuntimeManager.PlayOneShot(_jumpAudioPath, transform.position);
        }
        // Vertical velocity is copied through, so gravity and jumps are not overwritten.
        _movementVector.y = _rigidbody2D.velocity.y;

        // With no input the current x velocity is kept, so the player carries existing horizontal
        // motion instead of stopping at once.
        if( _inputValue == 0 )
        {
            _inputValue = _rigidbody2D.velocity.x;
        }

        _movementVector.x = _inputValue;

        _rigidbody2D.velocity = _movementVector;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Disabled collisions are ignored.
        if (!collision.enabled) return;

        collision.GetContacts( _contactPoints );

        Vector2 normal = _contactPoints[ 0 ].normal;

        // If the normal y-axis equals 1, then the ground is below (above if inverted..) us.
        if (RuleManager.Instance.IsUsingNormalGravity)
        {
            // The exact test means only contacts with a normal of exactly 1 or -1 in y count as
            // ground.
            if (normal.y == 1)
            {
                _isGrounded = true;
                _playerAnimator.SetBool("Jumping", false);
            }
        }
        else
        {
            if (normal.y == -1)
            {
                _isGrounded = true;
                _playerAnimator.SetBool("Jumping", false);
            }
        }

        // Every enabled collision queues a jump while the rule is on; FixedUpdate fires it only if
        // the player is grounded.
        if (RuleManager.Instance.ShouldAlwaysJump)
        {
            TriggerJump();
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (!collision.enabled) return;

        // The player stays grounded while the collider touches any layer at all, not only ground
        // below it.
        _isGrounded = _playerCollider.IsTouchingLayers();
    }

    /// <summary>
    /// Sets the player's horizontal flip.
    /// </summary>
    /// <param name="useFlip">If set to <c>true</c> it mirrors the player's horizontal axis.</param>
    public void SetPlayerHorizontalFlip(bool useFlip)
    {
        // The y sign turns the sprite upside down; the magnitude must stay 0.1 to match Awake.
        _playerScale.y = useFlip ? -0.1f : 0.1f;
    }

    /// <summary>
    /// Sets the player position to x = position.x and y = position.y.
    /// </summary>
    /// <param name="position">Position.</param>
    public void SetPlayerPosition(Vector2 position)
    {
        _rigidbody2D.position = position;
    }

    /// <summary>
    /// Set the player health level.
    /// Changes the player's visor color.
    /// </summary>
    /// <param name="healthLevel">Health level.</param>
    public void SetHealthLevel(HealthLevel healthLevel)
    {
        // No default case, so any other value leaves the visor colour unchanged.
        switch( healthLevel )
        {
            case HealthLevel.Full:
                _visorSide.color = _fullHealthColor;
                break;

            case HealthLevel.Medium:
                _visorSide.color = _mediumHealthColor;
                break;

            case HealthLevel.Low:
                _visorSide.color = _lowHealthColor;
                break;
        }
    }

    /// <summary>
    /// Triggers the player jump.
    /// </summary>
    private void TriggerJump()
    {
        _fireJumpTrigger = true;
    }
}
