/*
 * Shows the heal tutorial the first time a hit is about to land. Before showing it, the player is
 * stopped, set to the trigger's height if airborne, and turned to face right.
 */
using System.Collections;
using UnityEngine;

namespace Combat
{
    public class HealTutorialTrigger : TriggerBase
    {
        [SerializeField] private Tutorial tutorial;

        private bool _tutorialShown;

        public void OnBeforeHitDealt()
        {
            if(_tutorialShown) return;
            if (!PlayerPreferences.showTutorials) return;

            StartCoroutine(AlignPosAndShowTutorial());
        }

        private IEnumerator AlignPosAndShowTutorial()
        {
            LevelManager.Player.Movement.StopForces();
            LevelManager.Player.Movement.SetControlledMovement(Vector2.zero);

            if (!LevelManager.Player.IsGrounded)
            {
                LevelManager.Player.SetPositionY(transform.position.y);
            }

            // Waits one frame after the stop and reposition before dash input and facing are
            // restored.
            yield return null;
            
            Zalvavia.Input.InputProvider.Dash.UnblockInput();
            LevelManager.Player.Flippable.Face(1);
            LevelManager.Player.Dash.RestoreDash();

            TutorialPresenter.Show(tutorial);
            // The flag is set only after the coroutine has shown the tutorial.
            _tutorialShown = true;
            // For half a second after showing, facing right is reapplied every frame, so turning
            // input during that time is overridden.
            var timeLeft = 0.5f;
            
            while (timeLeft > 0)
            {
                timeLeft -= Time.deltaTime;
                LevelManager.Player.Flippable.Face(1);
                yield return null;
            }
        }
    }
}
