/*
 * Generic menu driven by EventCenter: a submit event for interactable type T stores that
 * interactable and opens the menu, and an interaction-stopped event plays a sound, clears it and
 * closes. Awake subscribes, makes any CanvasGroup opaque and hides the object; OnDestroy
 * unsubscribes. A combat music intensity enum is declared alongside.
 */
using Audio;
using UnityEngine;
using UnityEngine.EventSystems;

public enum CombatMusicIntensity
{
	None,
	Light,
	Medium,
	Strong
}

namespace Zalvavia.UI
{
	public abstract class InteractionMenu<T> : UIMenu where T : Interactable
	{
		private T _interactable = null;

		protected virtual void Awake()
		{
			EventCenter.AddListener<MenuInteractionSubmitEvent<T>>(OnInteractionSubmitted);
			EventCenter.AddListener<InteractionStoppedEvent<T>>(OnInteractionCancelled);

			var cg = GetComponent<CanvasGroup>();
			if (cg)
			{
				cg.alpha = 1;
			}

			gameObject.SetActive(false);
		}

		private void OnDestroy()
		{
			EventCenter.RemoveListener<MenuInteractionSubmitEvent<T>>(OnInteractionSubmitted);
			EventCenter.RemoveListener<InteractionStoppedEvent<T>>(OnInteractionCancelled);
		}

		private void OnInteractionSubmitted(MenuInteractionSubmitEvent<T> e)
		{
			_interactable = e.interactable;
			Open();
		}
		
		private void OnInteractionCancelled(InteractionStoppedEvent<T> e)
		{
			// Stop events arriving while nothing was submitted are ignored, so no sound plays and
			// Close is not run again.
			if (!_interactable)
				return;

			AudioManager.PlaySubmit();

			_interactable = null;
			Close();
		}

		public override void Close()
		{
			try
			{
				if (gameObject.activeSelf)
				{
					base.Close();
				}

				if (EventSystem.current)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
				
				EventCenter.Invoke<MenuInteractionCancelEvent<T>>();
			}
			catch (MissingReferenceException)
			{
				return;
			}
		}
	}
}
