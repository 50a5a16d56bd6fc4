/*
 * Marks a scene entrance that starts a level transition when the player touches its trigger, and
 * plays the arrival fade when the player comes in through it. PerformTransition sets the outgoing
 * fade colour and pushes this object as the input handler, whose three callbacks are empty. It
 * then asks LevelManager to transition, using the GameObject name as the entrance name. Finally it
 * either stops the camera following the player or freezes the player's movement. PlayFadeIn sets
 * the arrival colour, can snap the screen to it and fade back in, and then runs the arrival
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using Zalvavia.Input;
using JetBrains.Annotations;
using UltEvents;
using UnityEngine;

namespace SceneGraph {
    public class SceneTransitionEntrance : MonoBehaviour, IInputHandler {

        [SerializeField] private Color fadeInColor = Color.black;
        [SerializeField] private Color fadeOutColor = Color.black;
        [SerializeField] private bool lockCamOnTransiting;
        [SerializeField] private bool playDefaultFadeIn = true;
        [SerializeField] bool faceLeft;

        public bool FaceLeft => faceLeft;

        [SerializeField] UltEvent onTransitionToHere;
        [SerializeField] UltEvent onTransitionFromHere;

        public void PlayFadeIn()
        {
            ScreenUtility.SetCrossfadeColor(fadeInColor);
            if (playDefaultFadeIn)
            {
                ScreenUtility.FadeOutInstantly();
                ScreenUtility.FadeIn(null, 0.4f, 0.5f);
            }
            onTransitionToHere.Invoke();
        }

        /// <summary>
        /// A new PortalData is built on each read, so each read also gets a fresh uniqueID.
        /// </summary>
        public PortalData PortalData => new PortalData
        {
            PortalPosition = transform.position,
            Name = name
        };

        void OnTriggerEnter2D(Collider2D c)
        {
            if (c.CompareTag("Player")) PerformTransition();
        }

        IEnumerator Start()
        {
            // The first Collider2D on this object or its children is enabled one second after
            // Start. If that collider starts disabled, the trigger reacts only after this delay.
            yield return new WaitForSeconds(1);
            var c = GetComponentInChildren<Collider2D>();
            if (c)
            {
                c.enabled = true;
            }
        }

        [UsedImplicitly]
        public void PerformTransition()
        {
            ScreenUtility.SetCrossfadeColor(fadeOutColor);
            InputProvider.PushHandler(this);
            LevelManager.TransitionFromEntrance(name);
            
            if (lockCamOnTransiting) CameraFollowProxy.FollowPlayer = false;
            else if (LevelManager.Player) {                
                LevelManager.Player.Movement.AffectedByGravity = false;
                LevelManager.Player.Movement.StopForces();
                LevelManager.Player.Movement.SetControlledMovementX(0);
                // Names starting with "T" set the controlled Y movement to 180 and names starting
                // with "B" set it to 0. Other names leave it unchanged.
                if (name.StartsWith("T"))
                {
                    LevelManager.Player.Movement.SetControlledMovementY(180);
                }
                else if (name.StartsWith("B"))
                {
                    LevelManager.Player.Movement.SetControlledMovementY(0);
                }
                LevelManager.Player.Movement.MovementForcesAndGravityLocked = true;
            }

            onTransitionFromHere.Invoke();
        }
        
        public void OnStartedHandlingInput()
        {
        }

        public void OnInputUpdated(InputProvider inputProvider)
        {
        }

        public void OnStoppedHandlingInput()
        {
        }
    }
}
