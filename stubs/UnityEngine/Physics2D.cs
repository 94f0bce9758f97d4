// Stand-in for the Unity engine's 2D physics: no solver. Host.Collide and Host.Separate make and
// end contacts, and Host's physics step moves the bodies.
namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public bool freezeRotation;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// One step's worth of force on a mass of 1.
        /// </summary>
        public void AddForce(Vector2 force) => velocity += force * Time.deltaTime;

        public void MovePosition(Vector2 position) => this.position = position;
    }

    public class Collider2D : Component
    {
        public bool IsTouchingLayers() => Host.Touching(gameObject);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class CircleCollider2D : Collider2D
    {
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        private readonly ContactPoint2D _contact;
        public GameObject gameObject { get; }
        public bool enabled => true;

        internal Collision2D(GameObject other, Vector2 normal)
        {
            gameObject = other;
            _contact.normal = normal;
        }

        public int GetContacts(ContactPoint2D[] contacts)
        {
            contacts[0] = _contact;
            return 1;
        }
    }
}
