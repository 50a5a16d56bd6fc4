/*
 * Drives an interactive blocking tutorial through two callbacks. OnAttackBegun briefly locks
 * block, dash and jump while the player stands in this object's collider; OnBeforeHitDealt,
 * outside a perfect-block window, frees those inputs, locks the primary attack for half a second,
 * shows the tutorial once and arms Update to force the player's state machine into blocking on the
 * next block press.
 */
using Zalvavia.Input;
using NodeCanvas.Framework;
using UnityEngine;

namespace Combat
{
    [RequireComponent(typeof(AreaOfEffect))]
    public class InteractiveTutorialBlock : MonoBehaviour
    {
        [SerializeField]
        private Tutorial tutorial;
        private ContactFilter2D _contactFilter;
        private Collider2D _area;
        private bool _tutorialShown;
        private bool _trackBlock;

        private void Start()
        {
            _area = GetComponent<Collider2D>();
            // Mask holding only the Player layer; triggers count, so trigger colliders on the
            // player are found too.
            _targetLayers = 1 << LayerMask.NameToLayer("Player");
            _contactFilter.SetLayerMask(_targetLayers);
            _contactFilter.useTriggers = true;
        }

        public void OnBeforeHitDealt()
        {
            if (LevelManager.Player.IsPerfectBlockWindow)
                return;
            if (_tutorialShown)
                return;
            if (!PlayerPreferences.showTutorials)
                return;
            // A one-slot buffer is enough: any overlap on the Player layer counts as the player
            // being inside.
            _inside = new Collider2D[1];
            Physics2D.OverlapCollider(_area, _contactFilter, _inside);
            if (_inside[0] == null)
                return;
            InputProvider.Block.UnblockInput();
            InputProvider.Dash.UnblockInput();
            InputProvider.Jump.UnblockInput();
            InputProvider.PrimaryAttack.BlockInput(0.5F);
            TutorialPresenter.Show(tutorial);
            _tutorialShown = true;
            _trackBlock = true;
        }

        public void OnAttackBegun()
        {
            if (_tutorialShown)
                return;
            if (!PlayerPreferences.showTutorials)
                return;
            _inside = new Collider2D[1];
            Physics2D.OverlapCollider(_area, _contactFilter, _inside);
            if (_inside[0] == null)
                return;
            InputProvider.Block.BlockInput(0.5F);
            InputProvider.Dash.BlockInput(0.5F);
            InputProvider.Jump.BlockInput(0.5F);

        }

        void Update()
        {
            if (!_trackBlock)
                return;
            if (InputProvider.Block.JustBecamePressed)
            {
                // The forced block is sent only once, then tracking stops.
                LevelManager.Player.FSMOwner.SendEvent("FORCE_BLOCK");
                _trackBlock = false;
            }
        }

        Collider2D[] _inside = new Collider2D[20];
        LayerMask _targetLayers = 0;
    }
}
