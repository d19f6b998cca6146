// Stands in for Unity's engine: colliders and collision data for physics messages delivered by the host.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
    }

    public class Collision2D
    {
        public Collision2D(Collider2D other, Vector2 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector2 relativeVelocity { get; }
    }

    public class Collision
    {
        public Collision(Collider other, Vector3 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector3 relativeVelocity { get; }
    }
}
