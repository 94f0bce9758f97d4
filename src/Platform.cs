/*
 * Moves a Rigidbody2D back and forth through the _positions waypoints, going from first to last
 * and back again, and raises playerLandedOnPlatformEvent when a layer 8 object touches it with a
 * straight-down contact normal. Start only sets up the first leg. Nothing moves until StartMoving
 * is called; after that, FixedUpdate interpolates each leg and calls GetNextPosition when a leg
 * ends.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
    public delegate void LendedEvent();
    /// <summary>
    /// Raised only from OnCollisionEnter2D, and only under the exact normal test below.
    /// </summary>
    public event LendedEvent playerLandedOnPlatformEvent;

    [SerializeField]
    private Vector2[] _positions;

    [SerializeField]
    private float _speed = 1f;

    [SerializeField]
    private bool _moveForward = true;

    /// <summary>
    /// Index of the waypoint the current leg starts from once GetNextPosition has run.
    /// </summary>
    private int _currentPositionIndex;
    private float _currentTime;
    private float _startTime;
    private Vector2 _nextPosition = Vector2.zero;
    private Vector2 _currentPosition = Vector2.zero;
    private Vector2 _previousPosition = Vector2.zero;
    private Rigidbody2D _thisRigidbody2D;
    /// <summary>
    /// One-element buffer: only the first contact point of a collision is read.
    /// </summary>
    private ContactPoint2D[] _contactPoints;
    private bool shouldMove = false;
    private void Awake()
    {
        _thisRigidbody2D = GetComponent<Rigidbody2D>();
        _contactPoints = new ContactPoint2D[1];
    }

    void Start()
    {
        GetNextPosition();
    }

    void Update()
    {
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Only collisions with objects on layer 8 are examined.
        if (collision.gameObject.layer == 8)
        {
            collision.GetContacts(_contactPoints);
            Vector2 normal = _contactPoints[0].normal;
            Debug.Log(normal);
            // The comparison is exact, so only a normal of exactly -1 in y raises the event;
            // angled contacts raise nothing.
            if (normal.y == -1)
            {
                playerLandedOnPlatformEvent?.Invoke();
            }
        }
    }

    void FixedUpdate()
    {
        if (shouldMove)
        {
            // _currentTime is the time since the current leg began divided by _speed, so a larger
            // _speed moves slower. With _speed 2 it reaches 1 after 2 s.
            _currentTime = (Time.fixedTime - _startTime) / _speed;

            _currentPosition = Vector2.Lerp(_previousPosition, _nextPosition, _currentTime);
            _thisRigidbody2D.MovePosition(_currentPosition);

            // Lerp clamps at 1, so the last step lands exactly on the waypoint. The next leg is
            // timed from this step, so any time past 1 is dropped.
            if (_currentTime >= 1)
            {
                _startTime = Time.fixedTime;
                GetNextPosition();
            }
        }
    }

    /// <summary>
    /// Needs at least two positions, because the first call reads index 1. With three positions the
    /// index goes 0→1→2, reverses at 2, goes back to 0 and reverses again.
    /// </summary>
    private void GetNextPosition()
    {
        _previousPosition = _positions[_currentPositionIndex];

        if (_moveForward)
        {
            _currentPositionIndex++;
            _nextPosition = _positions[_currentPositionIndex];

            if (_currentPositionIndex == _positions.Length - 1)
            {
                _moveForward = false;
            }
        }
        else
        {
            _currentPositionIndex--;
            _nextPosition = _positions[_currentPositionIndex];

            if (_currentPositionIndex == 0)
            {
                _moveForward = true;
            }
        }
    }

    /// <summary>
    /// The first leg counts from the fixed time of this call.
    /// </summary>
    public void StartMoving()
    {
        _startTime = Time.fixedTime;
        shouldMove = true;
    }
}
