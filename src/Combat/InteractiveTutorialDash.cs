/*
 * Shows the dash tutorial once per player profile when the hit callback fires: the player's motion
 * is stopped and, if airborne, snapped to this object's height; a frame later dash is unblocked
 * and restored, the player faces right, the tutorial appears and the shown flag is saved.
 */
using System.Collections;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.Serialization;

namespace Combat
{
    public class InteractiveTutorialDash : MonoBehaviour
    {
        [SerializeField] 
        private Tutorial tutorial;

        public void OnBeforeHitDealt()
        {
            if (PlayerProfile.Current.shownDashTut)
                return;
            if (!PlayerPreferences.showTutorials)
                return;
            StartCoroutine(AlignPosAndShowTutorial());
        }

        IEnumerator AlignPosAndShowTutorial()
        {
            LevelManager.Player.Movement.StopForces();
            LevelManager.Player.Movement.SetControlledMovement(Vector2.zero);

            if (!LevelManager.Player.IsGrounded)
                LevelManager.Player.SetPositionY(transform.position.y);
            yield return null;
            Zalvavia.Input.InputProvider.Dash.UnblockInput();
            LevelManager.Player.Flippable.Face(1);
            LevelManager.Player.Dash.RestoreDash();
            TutorialPresenter.Show(tutorial);
            PlayerProfile.Current.shownDashTut = true;
            SaveSystem.SavePlayerProfile();
            // Keeps forcing the player to face right every frame for half a second.
            var timeLeft = .5f;
            while (timeLeft > 0)
            {
                timeLeft -= Time.deltaTime;
                LevelManager.Player.Flippable.Face(1);
                yield return null;
            }
        }
    }
}
