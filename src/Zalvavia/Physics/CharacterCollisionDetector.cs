using System;
using UnityEngine;

namespace Zalvavia.Physics
{
    /// <summary>
    /// Ray sensors around a character's box. Each side holds the nearest hit of the rays cast out of
    /// the box in that direction, or default(RaycastHit2D) when nothing is hit: Below, Above, Left
    /// and Right, and the corner rays BelowLeft, BelowRight, AboveLeft and AboveRight.
    /// </summary>
    /// <remarks>
    /// The box follows the mover's position, which is the character's feet: the bottom centre of the
    /// box. Vertical rays start at the box's middle height and reach <see cref="vRayLength"/> past
    /// its bottom or top; side rays start on its vertical centre line and reach
    /// <see cref="hRayLength"/> past its side. So a hit lies at most a ray length beyond the box,
    /// and a hit inside the box (after a step pushed it into a wall or floor) is still found.
    ///
    /// What the rays hit:
    /// - the level: colliders on the <see cref="CharacterMovement.Ground"/> layers, from every side;
    /// - one-way platforms (layer "OneWay"): only by the rays below, only when the platform's top
    ///   is not above the feet (so a character rising through one passes), and not while
    ///   <see cref="IgnoreOneWay"/> is set;
    /// - other characters (colliders of another CharacterMovement, on the Player, Enemy or
    ///   Damageable layer): only by the rays below, when their top is not above the feet, and not
    ///   while <see cref="IgnoreCharacters"/> is set. Sideways, characters pass into each other and
    ///   are pushed apart by the combatant's push instead.
    /// Never hit: triggers, this character's own colliders, colliders the ray starts inside, and
    /// <see cref="IgnoredBelowCollider"/> for the rays below.
    /// </remarks>
    [Serializable]
    public class CharacterCollisionDetector
    {
        /// <summary>How far past the box's sides the side rays reach; movers keep walls this far off.</summary>
        public float hRayLength = 2f;

        /// <summary>How far past the box's bottom and top the vertical rays reach.</summary>
        [SerializeField]
        private float vRayLength = 3f;

        /// <summary>Corner rays run this far inside the box's sides, so they do not scrape walls.</summary>
        private const float CORNER_INSET = 1f;
        /// <summary>
        /// The lowest side ray runs this high above the feet, so that ground and juts lower than this
        /// are not walls: the movers step over them.
        /// </summary>
        private const float STEP_HEIGHT = 5f;
        /// <summary>
        /// One-way platforms and other characters are stood on only when their top is at most this
        /// far above the feet, which a falling step can sink into them.
        /// </summary>
        private const float STAND_ON_TOLERANCE = 5f;
        /// <summary>
        /// Rays reach a little further than the ray length, so that a character clamped exactly a
        /// ray length off a wall still touches it.
        /// </summary>
        private const float REACH_MARGIN = 0.01f;
        private const int SIDE_RAY_COUNT = 3;

        private RaycastHit2D _below, _above, _left, _right;
        private RaycastHit2D _belowLeft, _belowRight, _aboveLeft, _aboveRight;

        public RaycastHit2D Below => _below;
        public RaycastHit2D Above => _above;
        public RaycastHit2D Left => _left;
        public RaycastHit2D Right => _right;
        public RaycastHit2D BelowLeft => _belowLeft;
        public RaycastHit2D BelowRight => _belowRight;
        public RaycastHit2D AboveLeft => _aboveLeft;
        public RaycastHit2D AboveRight => _aboveRight;

        /// <summary>
        /// The character's box in world space. The mover sets it from its BoxCollider2D bounds;
        /// <see cref="Update"/> moves it so that its bottom centre sits on the given position.
        /// </summary>
        public Rect ColliderBounds { get; set; }

        /// <summary>Other characters are not hit at all while set (phasing, dead).</summary>
        public bool IgnoreCharacters { get; set; }

        /// <summary>While set, this character is not pushed into others when they overlap it.</summary>
        public bool DoesntPushOtherCharacters { get; set; }

        /// <summary>One-way platforms are not hit while set, so the character drops through them.</summary>
        public bool IgnoreOneWay { get; set; }

        /// <summary>A collider the rays below pass through, such as a platform just left.</summary>
        public Collider2D IgnoredBelowCollider { get; set; }

        /// <summary>Name of the character that owns this detector.</summary>
        public string baseobjdmg;

        /// <summary>
        /// Moves the box to the position (the feet) and casts all rays again.
        /// </summary>
        public void Update(Vector2 position)
        {
            Rect box = ColliderBounds;
            box.position = new Vector2(position.x - box.width * .5f, position.y);
            ColliderBounds = box;

            float midY = box.center.y;
            float verticalReach = box.height * .5f + vRayLength + REACH_MARGIN;
            float insetLeft = Mathf.Min(box.xMin + CORNER_INSET, box.center.x);
            float insetRight = Mathf.Max(box.xMax - CORNER_INSET, box.center.x);

            _belowLeft = Cast(new Vector2(insetLeft, midY), Vector2.down, verticalReach, true);
            _belowRight = Cast(new Vector2(insetRight, midY), Vector2.down, verticalReach, true);
            _below = Nearest(Nearest(_belowLeft, _belowRight),
                Cast(new Vector2(box.center.x, midY), Vector2.down, verticalReach, true));

            _aboveLeft = Cast(new Vector2(insetLeft, midY), Vector2.up, verticalReach, false);
            _aboveRight = Cast(new Vector2(insetRight, midY), Vector2.up, verticalReach, false);
            _above = Nearest(Nearest(_aboveLeft, _aboveRight),
                Cast(new Vector2(box.center.x, midY), Vector2.up, verticalReach, false));

            // Side rays are spread from step height to just under the top.
            float sideReach = box.width * .5f + hRayLength + REACH_MARGIN;
            float lowY = Mathf.Min(box.yMin + STEP_HEIGHT, midY);
            float highY = Mathf.Max(box.yMax - CORNER_INSET, lowY);
            _left = default;
            _right = default;
            for (int i = 0; i < SIDE_RAY_COUNT; i++)
            {
                float y = Mathf.Lerp(lowY, highY, i / (SIDE_RAY_COUNT - 1f));
                var origin = new Vector2(box.center.x, y);
                _left = Nearest(_left, Cast(origin, Vector2.left, sideReach, false));
                _right = Nearest(_right, Cast(origin, Vector2.right, sideReach, false));
            }
        }

        private static RaycastHit2D Nearest(RaycastHit2D a, RaycastHit2D b)
        {
            if (!a) return b;
            if (!b) return a;
            return b.distance < a.distance ? b : a;
        }

        /// <summary>The nearest hit along the ray that this character collides with.</summary>
        private RaycastHit2D Cast(Vector2 origin, Vector2 direction, float distance, bool below)
        {
            int mask = GroundMask | OneWayMask | CharactersMask;
            foreach (var hit in Physics2D.RaycastAll(origin, direction, distance, mask))
            {
                if (Collides(hit, below)) return hit;
            }

            return default;
        }

        private bool Collides(RaycastHit2D hit, bool below)
        {
            Collider2D col = hit.collider;
            // A ray that starts inside a collider (this character's own box, or a wall it was
            // pushed into) does not tell which side that collider is on.
            if (col.isTrigger || hit.distance <= 0f) return false;
            if (below && col == IgnoredBelowCollider) return false;

            var character = col.GetComponentInParent<CharacterMovement>();
            if (character)
            {
                if (character.Collision == this || IgnoreCharacters) return false;
                return below && StandsOn(hit);
            }

            int layerBit = 1 << col.gameObject.layer;
            if ((OneWayMask & layerBit) != 0) return below && !IgnoreOneWay && StandsOn(hit);
            return (GroundMask & layerBit) != 0;
        }

        /// <summary>Whether the hit surface is not above the feet, give or take a falling step.</summary>
        private bool StandsOn(RaycastHit2D hit) => hit.point.y <= ColliderBounds.yMin + STAND_ON_TOLERANCE;

        /// <summary>
        /// The level's layers: <see cref="CharacterMovement.Ground"/>, or Default and FG while no
        /// ground mask has been set.
        /// </summary>
        private static int GroundMask =>
            CharacterMovement.Ground != 0 ? (int)CharacterMovement.Ground : LayerMask.GetMask("Default", "FG");

        private static int OneWayMask => LayerMask.GetMask("OneWay");

        private static int CharactersMask => LayerMask.GetMask("Player", "Enemy", "Damageable");
    }
}
