/*
 * Shows the icon for whatever control is bound to a VirtualAxis, sizes an Image to match the
 * sprite, and toggles an optional hold indicator. The view refreshes when the input source
 * changes, when actions are rebound, when skill assignments change, and when a caller sets the
 * axis, the direction, the hold flag or alternative-cancel mode. Alternative-cancel mode switches
 * which of the two serialized axes is shown. The icon lookup happens in
 * VirtualAxis.GetIconForActiveControl, which reads the current input source itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvavia.Input
{
    public class VirtualAxisView : MonoBehaviour
    {
        [SerializeField]
        private VirtualAxis axis;
        public void DisplayAlternativeCancel(bool b)
        {
            _altCancel = b;
            UpdateView();
        }
        [SerializeField]
        private VirtualAxis axisAltCancel;

        public VirtualAxis Axis
        {
            // The getter returns the alternative axis while alternative-cancel mode is on. The
            // setter always writes the primary field, so an assignment made during that mode shows
            // no change until DisplayAlternativeCancel(false) is called.
            get => _altCancel ? axisAltCancel : axis;
            set
            {
                axis = value;
                UpdateView();
            }
        }

        [SerializeField]
        private bool showPositiveValue = true;
        public bool PositiveValue
        {
            set
            {
                showPositiveValue = value;
                UpdateView();
            }
            get => showPositiveValue;
        }

        public bool Hold
        {
            get => hold;
            set
            {
                hold = value;
                UpdateView();
            }
        }
        
        [SerializeField]
        private Image img;
        [SerializeField]
        private GameObject holdIndicator;
        [SerializeField]
        private bool hold;
        private bool _altCancel;

        /// <summary>
        /// Subscriptions happen only in play mode. OnDisable checks the same condition, so
        /// subscribe and unsubscribe stay paired.
        /// </summary>
        private void OnEnable()
        {
            if (!Application.isPlaying) return;

            InputProvider.OnInputSourceUpdated.DynamicCalls += UpdateView;
            EventCenter.AddListener<RebindedActionsEvent>(OnRebindActions);
            EventCenter.AddListener<SkillAssignmentModifiedEvent>(OnAssignmentModified);
            
            UpdateView();
        }

        private void OnAssignmentModified(SkillAssignmentModifiedEvent e)
        {
            UpdateView();
        }
        private void OnRebindActions(RebindedActionsEvent e)
        {
            UpdateView();
        }

        private void OnDisable()
        {
            if (!Application.isPlaying) return;
            
            // A NullReferenceException thrown while unsubscribing during teardown is swallowed
            // here instead of propagating out of OnDisable.
            try
            {
                InputProvider.OnInputSourceUpdated.DynamicCalls -= UpdateView;
                EventCenter.RemoveListener<RebindedActionsEvent>(OnRebindActions);
                EventCenter.RemoveListener<SkillAssignmentModifiedEvent>(OnAssignmentModified);
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// The src argument is ignored because the active source is read inside
        /// GetIconForActiveControl. With no axis, the object deactivates itself. That runs
        /// OnDisable and drops the event subscriptions, so after that only the property setters or
        /// DisplayAlternativeCancel can bring it back.
        /// </summary>
        private void UpdateView(InputProvider.InputSources src = InputProvider.InputSources.Keyboard)
        {
            if (!Axis)
            {
                if (gameObject.activeSelf)
                    gameObject.SetActive(false);
                
                return;
            }

            // Reactivating runs OnEnable, which subscribes again and calls UpdateView before this
            // call continues.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);
            

            img.sprite = Axis.GetIconForActiveControl(showPositiveValue);
            if (img.sprite)
            {
                // The rect takes the sprite's size in units. For example, a 16×16 pixel sprite at
                // 1 pixel per unit gives a 16×16 rect.
                img.rectTransform.sizeDelta = img.sprite.bounds.size;
            }
            
            img.enabled = img.sprite != null;

            if (holdIndicator)
            {
                holdIndicator.SetActive(hold);
            }
            
            
        }
    }
}
