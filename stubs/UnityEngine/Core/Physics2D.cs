// Stand-in for UnityEngine's 2D physics (Unity engine): bodies move by their velocity each frame
// (no gravity, no collision solving); contacts are delivered by the host through EngineLoop.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    [System.Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float gravityScale { get; set; } = 1f;
        public Vector2 position => transform.position;

        /// <summary>Adds force / mass × fixedDeltaTime to the velocity of a Dynamic body.</summary>
        public void AddForce(Vector2 force)
        {
            if (bodyType == RigidbodyType2D.Dynamic) velocity += force / mass * Time.fixedDeltaTime;
        }

        internal void Simulate(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) return;
            var v = velocity;
            if (bodyType == RigidbodyType2D.Dynamic && drag > 0) v *= 1f / (1f + drag * dt);
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
            velocity = v;
            transform.position += (Vector3)(v * dt);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal { get; internal set; }
    }

    /// <summary>What one side of a collision receives: the other object, its collider, and the contact normal.</summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D other, Vector2 normal)
        {
            collider = other;
            contacts = new[] { new ContactPoint2D { normal = normal } };
        }
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public ContactPoint2D[] contacts { get; }
    }
}
