// Stand-in for UnityEngine.Rigidbody (engine type): keeps velocity, angularVelocity and isKinematic; nothing moves.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }

        public void AddForce(Vector3 force) { }
    }
}
