using UnityEngine;

namespace Zalvavia.Physics
{
    /// <summary>
    /// Marks a moving platform. A character standing on it keeps it as its platform, and when the
    /// character leaves it, the platform's collider is ignored below the character for a moment so
    /// that it does not catch the character again right away.
    /// </summary>
    public class MovingObject : MonoBehaviour
    {
        private Collider2D _collider;

        /// <summary>The platform's collider, the one a character stands on.</summary>
        public Collider2D Collider => _collider ? _collider : (_collider = GetComponent<Collider2D>());
    }
}
