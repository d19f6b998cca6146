// Stands in for Unity's engine: 2D/3D physics types hold their values; nothing is simulated.
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
        public float friction = 0.4f;
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;
    }

    public class Rigidbody2D : Component
    {
        private PhysicsMaterial2D m_sharedMaterial;

        public float gravityScale = 1f;
        public float drag;
        public float mass = 1f;
        public bool isKinematic;
        public Vector2 velocity;

        // The game's prefabs always carry a material, so a body starts with one.
        public PhysicsMaterial2D sharedMaterial
        {
            get => m_sharedMaterial ?? (m_sharedMaterial = new PhysicsMaterial2D());
            set => m_sharedMaterial = value;
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic || mass <= 0f)
            {
                return;
            }
            // Velocity changes at once, and Force mode uses the frame's deltaTime; Unity applies
            // the force during the physics step, using fixedDeltaTime.
            velocity += force * ((mode == ForceMode2D.Impulse ? 1f : Time.deltaTime) / mass);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class CircleCollider2D : Collider2D
    {
        private PhysicsMaterial2D m_sharedMaterial;

        public float radius = 0.5f;

        public PhysicsMaterial2D sharedMaterial
        {
            // Unlike Unity, where an unset material reads as null, reading it here creates a blank
            // one.
            get => m_sharedMaterial ?? (m_sharedMaterial = new PhysicsMaterial2D());
            set => m_sharedMaterial = value;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private PhysicsMaterial2D m_sharedMaterial;

        public PhysicsMaterial2D sharedMaterial
        {
            get => m_sharedMaterial ?? (m_sharedMaterial = new PhysicsMaterial2D());
            set => m_sharedMaterial = value;
        }
    }
}
