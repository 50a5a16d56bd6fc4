/*
 * Checkpoint travel map: Awake caches the CheckpointUI children, and Open marks each one visited
 * or not, hides the selection indicator and can pause time. Submitting a checkpoint travels there
 * when the CPTeleport skill is unlocked, unless it is the current checkpoint while the player is
 * interacting with a checkpoint. Close restores time flow only if no in-game menu is active, then
 * saves the profile.
 */
using UnityEngine;
using System.Collections.Generic;
using Zalvavia.Input;

namespace Zalvavia.UI
{
	public class TravelMenu : UIMenu
	{
		[SerializeField] private bool pause;

		private List<CheckpointUI> _wps;

		public override void OnInputUpdated(InputProvider inputProvider)
		{
			base.OnInputUpdated(inputProvider);
			// A pressed Map trigger closes the menu.
			if (InputProvider.Map.ConsumePressedTrigger())
			{
				Close();
			}
		}

		private void Awake()
		{
			_wps = transform.FindComponentsInChildren<CheckpointUI>();
		}

		public override void Open()
		{
			base.Open();
			foreach (CheckpointUI wp in _wps)
			{
				wp.SetVisited(Checkpoint.IsCPVisited(wp.SceneID));
			}

			SelectionUI.Shown = false;

			if (pause)
			{
				TimeManager.PauseTime();	
			}
		}

		public override void Close()
		{
			if (!IngameMenuManager.Active)
			{
				TimeManager.RestoreTimeFlow();
			}
			SaveSystem.SavePlayerProfile();
			base.Close();
		}

		private bool IsCurrentCp(CheckpointUI ui)
		{
			return ui.SceneID == PlayerProfile.Current.sceneOfLatestCheckpoint;
		}

		protected override void OnButtonSubmit(MenuButton target)
		{
			var wpUI = target as CheckpointUI;
			if (wpUI != null)
			{
				if (Interactor.CurrentlyInteractingWith is Checkpoint && IsCurrentCp(wpUI)) return;
				if (SkillTree.IsUnlocked("CPTeleport")) Travel(wpUI.SceneID);
			}
		}
		private void Travel(string sceneId)
		{
			// Null or empty scene IDs are ignored before any state changes.
			if (string.IsNullOrEmpty(sceneId)) return;

			Close();
			transform.parent.gameObject.SetActive(false);

			// Flags are set before saving, so the stored profile records the teleport before the
			// scene changes.
			PlayerProfile.Current.miniCheckpointActive = false;
			PlayerProfile.Current.diedOrTeleporting = true;

			SaveSystem.SavePlayerProfile();

			LevelManager.TravelTo(sceneId, 0.8f); // text animation duration

			// Starts the player's teleport-out state after travel has been requested.
			LevelManager.Player.FSMOwner.SendEvent("TP_OUT");
		}
	}
}
