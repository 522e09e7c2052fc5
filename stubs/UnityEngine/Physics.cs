// Stand-in for Unity's physics types, as data: no simulation. The host sends the trigger and
// collision messages in the physics engine's place (EngineHost.Trigger, EngineHost.Collide).
namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public static class Physics
    {
        public static int defaultSolverIterations { get; set; } = 6;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float maxAngularVelocity { get; set; } = 7f;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        /// <summary>
        /// Velocity changes at once here; Unity applies an added force at the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode);

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(rotation * torque, mode);

        Vector3 Change(Vector3 value, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return value * Time.fixedDeltaTime / mass;
                case ForceMode.Acceleration: return value * Time.fixedDeltaTime;
                case ForceMode.Impulse: return value / mass;
                default: return value;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class Collision
    {
        public Collision(Collider collider) { this.collider = collider; }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }
}
