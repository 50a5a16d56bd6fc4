/*
 * Save-slot picker: the first Open instantiates three slot views, each wired by its index to
 * submit, delete and select callbacks; every Open then refreshes labels from SaveSystem profiles
 * and selects slot 0. Selecting a slot fills the info panel with that profile's stats, and
 * submitting makes it the current profile and, if enabled, loads the last checkpoint. Delete opens
 * a confirmation prompt and remembers the slot in _toDeleteID until ConfirmDelete or CancelDelete
 * uses it.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using System.Collections.Generic;
using Zalvavia.Input;
using UnityEngine.Localization;

namespace Zalvavia.UI
{
	public class SaveSlotMenu : UIMenu
	{
		private readonly List<SaveSlotView> _slots = new List<SaveSlotView>();
		/// <summary>
		/// Index of the slot awaiting delete confirmation; written by OnDeletePressed, read by
		/// ConfirmDelete and CancelDelete.
		/// </summary>
		private int _toDeleteID = 0;
		[SerializeField] private UIMenu deletePrompt;
		[SerializeField] private SaveSlotView slotPrefab;
		[SerializeField] private Transform slotContainer;
		[SerializeField] private TMP_Text infoField;
		[SerializeField] private LocalizedString completionStr;
		[SerializeField] private LocalizedString sanctiteStr;
		[SerializeField] private LocalizedString checkpointsStr;
		[SerializeField] private LocalizedString skillsStr;
		[SerializeField] private LocalizedString runesStr;
		[SerializeField] private LocalizedString lifeShardsStr;
		[SerializeField] private LocalizedString manaShardsStr;
		[SerializeField] private LocalizedString emptySlotStr;
		[SerializeField] private LocalizedString selectToStartStr;
		[SerializeField] private UnityEvent onSelectASave;
		/// <summary>
		/// When false, submitting a slot only sets the current profile and raises onSelectASave,
		/// without loading a scene.
		/// </summary>
		[SerializeField] private bool loadOnSaveSubmit = true;

		public void ConfirmDelete()
		{
			SaveSystem.DeleteProfile(_toDeleteID);
			// Refreshing after the deletion makes that slot show the empty label and hides its
			// delete button before the prompt closes.
			UpdateSlotViews();
			deletePrompt.Close();
			SelectionUI.InitToCurrentSelection();
		}

		public void CancelDelete()
		{
			// Returns focus to the slot whose deletion was cancelled, since the prompt had taken
			// selection.
			_slots[_toDeleteID].Select();
			SelectionUI.InitToCurrentSelection();
		}

		public override void Open()
		{
			base.Open();

			// Slots are created only once; later opens reuse the same views and just refresh their
			// labels.
			if (_slots.Count == 0)
			{
				InitSlots();
			}
			UpdateSlotViews();

			// Slot 0 exists here because InitSlots creates three slots on the first open.
			_slots[0].Select();
		}

		private void InitSlots()
		{
			const int amountOfSaveSlots = 3;
			for (int i = 0; i < amountOfSaveSlots; i++)
			{
				// Copies the loop variable because a for-loop variable is shared across
				// iterations, so every lambda would otherwise see the final value 3.
				var cachedI = i;
				var slot = Instantiate(slotPrefab, slotContainer);
				// Places slot i at sibling index i + 1, e.g. slot 0 at 1, keeping index 0 ahead of
				// the slots.
				slot.transform.SetSiblingIndex(i + 1);

				slot.DeleteButton.onClick.AddListener(() => OnDeletePressed(cachedI));
				// Selecting either the slot or its delete button refreshes the info panel for the
				// same slot index.
				slot.DeleteButton.OnSelected.AddListener(() => OnSelectSlot(cachedI));
				slot.onClick.AddListener(() => OnSaveSubmitted(cachedI));
				slot.OnSelected.AddListener(() => OnSelectSlot(cachedI));
				// Placeholder label such as "2. " followed by the localized empty-slot text;
				// UpdateSlotViews overwrites it right after in Open.
				slot.SetTextIfAvailable($"{i + 1}. " + emptySlotStr.GetLocalizedString());
				_slots.Add(slot);
			}
		}

		private void OnSelectSlot(int id)
		{
			UpdateInfoField(id);
		}

		private void OnSaveSubmitted(int id)
		{
			// The profile becomes current before listeners run, so onSelectASave handlers see the
			// chosen slot.
			SaveSystem.SetCurrentProfile(id);
			onSelectASave.Invoke();

			if (loadOnSaveSubmit)
			{
				LoadGameAtLastCheckpoint();
			}
		}

		private void OnDeletePressed(int id)
		{
			_toDeleteID = id;
			deletePrompt.Open();
		}
		private void UpdateSlotViews()
		{
			for (int i = 0; i < _slots.Count; i++)
			{
				// A null profile means the slot is empty.
				var profile = SaveSystem.GetProfile(i);
				if (profile != null)
				{
					// Used slots show their number and the profile's short creation date, and only
					// these get a visible delete button.
					_slots[i].SetTextIfAvailable((i + 1).ToString() + ". " + profile.DateCreated.ToShortDateString());
					_slots[i].DeleteButton.gameObject.SetActive(true);
				}
				else
				{
					_slots[i].SetTextIfAvailable($"{i + 1}. " + emptySlotStr.GetLocalizedString());
					_slots[i].DeleteButton.gameObject.SetActive(false);
				}
			}
		}

		private void UpdateInfoField(int id)
		{
			var profile = SaveSystem.GetProfile(id);
			if (profile == null)
			{
				// Empty slots show a start prompt instead of statistics.
				infoField.text = selectToStartStr.GetLocalizedString();
				return;
			}

			// Completion line is underlined and followed by a blank line, e.g. the localized label
			// then ": 45%".
			string completion = "<u>" + completionStr.GetLocalizedString() + ": " + profile.GetCompletion() + "%</u> \n\n";

			// Profiles whose latest checkpoint is the prologue scene show zero runes, life shards
			// and mana shards whatever their stored counts; currency is still shown.
			bool isPrologueSlot = profile.sceneOfLatestCheckpoint == "prologuedream";

			string fieldText = completion +
				$"{sanctiteStr.GetLocalizedString()}: {profile.currency} \n" +
				$"{runesStr.GetLocalizedString()}: {(isPrologueSlot ? "0" : profile.CollectedArtifacts)} \n" +
				$"{lifeShardsStr.GetLocalizedString()}: {(isPrologueSlot ? "0" : profile.lifeShardsCollected)} \n" +
				$"{manaShardsStr.GetLocalizedString()}: {(isPrologueSlot ? "0" : profile.manaShardsCollected)}";

			infoField.text = fieldText;
		}
	}
}
