// Stand-in for UnityEngine.Collision2D (Unity engine): what OnCollisionEnter2D/Stay2D/Exit2D receive.
namespace UnityEngine
{
    public class Collision2D
    {
        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; internal set; }

        /// <summary>The receiving object's own collider.</summary>
        public Collider2D otherCollider { get; internal set; }

        /// <summary>The other body's velocity minus the receiver's, as it was when the message was made.</summary>
        public Vector2 relativeVelocity { get; internal set; }
    }
}
