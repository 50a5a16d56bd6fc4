/*
 * Trial selection menu for the TrialGroup currently in range. Open shows either the crucible root
 * or a rebuilt list of trial buttons: in crucible mode one start button plus one per quick-start
 * wave set the profile has reached, otherwise one per trial, locked until the previous trial is
 * completed. Selecting a trial button fills the goal, time limit, best time and reward panel;
 * submitting broadcasts a start event with that button's ID and closes.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Audio;
using Zalvavia.Input;
using UnityEngine.Localization;

namespace Zalvavia.UI
{
	public class TrialMenu : InteractionMenu<TrialGroup>
	{
		/// <summary>
		/// Minimum info panel height for crucible lists; regular lists use infoMinHeightNormal.
		/// </summary>
		[SerializeField] private float infoMinHeightCrucible = 60;
		[SerializeField] private float infoMinHeightNormal = 110;
		[SerializeField] private ItemUI masteryBtn;
		[SerializeField] private ItemUI skillsBtn;
		[SerializeField] private ItemUI runesBtn;
		[SerializeField] private TMP_Text trialName;

		[SerializeField] private GameObject[] allRewardObjects;
		[SerializeField] private Image rewardIcon;
		[SerializeField] private TMP_Text rewardTitleText;
		[SerializeField] private TMP_Text rewardText;
		[SerializeField] private TMP_Text goalText;
		[SerializeField] private LayoutElement infoLayoutElement;

		[SerializeField] private TrialOptionUI buttonPrefab;
		[SerializeField] private Transform trialButtonContainer;
		/// <summary>
		/// Buttons from the latest OpenTrialList call in creation order; rebuilt from scratch on
		/// each call.
		/// </summary>
		private readonly List<TrialOptionUI> _trialButtons = new List<TrialOptionUI>();

		[SerializeField] private AudioEffect cantStartSound;
		[SerializeField] private LocalizedString timelimitString;
		[SerializeField] private LocalizedString bestTimeString;
		[SerializeField] private LocalizedString secondsString;
		[SerializeField] private LocalizedString rewardReceivedString;
		[SerializeField] private LocalizedString rewardString;

		[SerializeField] private GameObject crucibleRoot;
		[SerializeField] private GameObject trialList;
		[SerializeField] private MenuButton crucibleFirstButton;
		[SerializeField] private LocalizedString crucibleDescriptionString;

		[SerializeField] private RectTransform[] toRebuild;

		public override void Open()
		{
			base.Open();

			// open trial list if we're not in the crucible
			if (TGInRange.IsCrucible)
			{
				OpenCrucible();
			}
			else
			{
				OpenTrialList();
			}

			// Hides the bottom-left control hints while the menu is open; Close shows them again.
			IngameControlsDisplay.CanBotLeftBeShown = false;
		}

		public void GoBack()
		{
			InputProvider.ResetAxes();
			// Inside the crucible, backing out of the trial list returns to the crucible root;
			// from the root, or outside the crucible, it closes.
			if (TGInRange.IsCrucible && !crucibleRoot.activeSelf)
			{
				OpenCrucible();
			}
			else
			{
				Close();
			}
		}

		private void OpenCrucible()
		{
			trialList.SetActive(false);
			crucibleRoot.SetActive(true);
			crucibleFirstButton.Select();
		}

		/// <summary>
		/// Looked up on every access, so each method reads whichever group is in range at that
		/// moment.
		/// </summary>
		private TrialGroup TGInRange => TrialGroup.CurrentInRange;

		public void OpenTrialList()
		{
			crucibleRoot.SetActive(false);
			trialList.SetActive(true);

			// Old buttons are destroyed and the list cleared so repeated opens do not accumulate
			// buttons.
			trialButtonContainer.DestroyAllChildren();
			_trialButtons.Clear();

			int firstIncompleteTrial = -1;

			// UNLOCK WAVE SETS

			if (TGInRange.IsCrucible)
			{
				infoLayoutElement.minHeight = infoMinHeightCrucible;
				// The first crucible button is always present and unlocked, labelled with trial
				// 0's name followed by "1".
				var firstButton = Instantiate(buttonPrefab, trialButtonContainer);
				firstButton.SetCompleteStatus(false);
				firstButton.SetTextIfAvailable(TGInRange.GeTrialName(0) + "1");
				firstButton.SetLockedStatus(false);
				_trialButtons.Add(firstButton);

				foreach (int waveSet in TGInRange.CrucibleWavesQuickStart)
				{
					// A wave-set button is added only if the profile's reached count for this
					// crucible is at least that set; e.g. reached 10 with quick starts 5, 10, 15
					// adds buttons for 5 and 10.
					if (PlayerProfile.Current.crucibleIdAndWaveSetsReached.ContainsKey(TGInRange.CrucibleID) && PlayerProfile.Current.crucibleIdAndWaveSetsReached[TGInRange.CrucibleID] >= waveSet)
					{
						var newButton = Instantiate(buttonPrefab, trialButtonContainer);
						newButton.SetCompleteStatus(false);
						newButton.SetTextIfAvailable(TGInRange.GeTrialName(0) + waveSet);
						newButton.SetLockedStatus(false);
						_trialButtons.Add(newButton);
					}	
				}

				// Preselects the last added button, the highest wave set reached.
				firstIncompleteTrial = _trialButtons.Count - 1;
			}
			else
			{
				infoLayoutElement.minHeight = infoMinHeightNormal;
				for (int i = 0; i < TGInRange.TrialCount; i++)
				{
					var newButton = Instantiate(buttonPrefab, trialButtonContainer);
					newButton.SetCompleteStatus(TGInRange.IsTrialCompleted(i));
					newButton.SetTextIfAvailable(TGInRange.GeTrialName(i));
					// Trial 0 is never locked; trial i is locked unless trial i - 1 is completed.
					newButton.SetLockedStatus(i == 0 || TGInRange.IsTrialCompleted(i - 1) ? false : true);
					// Keeps the first incomplete index; e.g. with trials 0 and 1 completed out of
					// 3, it becomes 2.
					if (firstIncompleteTrial < 0 && !TGInRange.IsTrialCompleted(i)) firstIncompleteTrial = i;

					_trialButtons.Add(newButton);
				}
			}
			// When every trial is completed, the first button is selected.
			if (firstIncompleteTrial == -1) firstIncompleteTrial = 0;

			trialName.text = TGInRange.DisplayName;
			_trialButtons[firstIncompleteTrial].Select();

			// Forces the listed rects to recompute layout now that the button set has changed.
			foreach (var obj in toRebuild)
			{
				ForceRebuild(obj);
			}
		}

		public override void Close()
		{
			EventCenter.Invoke<MenuInteractionCancelEvent<TrialGroup>>();

			base.Close();

			IngameControlsDisplay.CanBotLeftBeShown = true;
		}

		protected override void OnButtonSubmit(MenuButton target)
		{
			var trialOptionUI = target as TrialOptionUI;

			if (!trialOptionUI)
			{
				return;
			}

			// Outside the crucible a trial needs its predecessor completed, matching the lock
			// shown in the list; otherwise a refusal sound plays and nothing starts.
			if (!TGInRange.IsCrucible && trialOptionUI.ID != 0 && !TGInRange.IsTrialCompleted(trialOptionUI.ID - 1))
			{
				cantStartSound.Play();
				return;
			}

			// start trial
			EventCenter.Invoke(new TrialGroupSubmittedTrialStartEvent(trialOptionUI.ID));
			Close();
		}

		public override void OnButtonSelect(MenuButton target)
		{
			// In the crucible, the mastery, skills and runes buttons show an exclamation mark
			// according to the profile's unchecked flags, refreshed on every selection.
			if (TGInRange.IsCrucible)
			{
				masteryBtn.SetExclaim(PlayerProfile.Current.hasUncheckedMasteries);
				skillsBtn.SetExclaim(PlayerProfile.Current.hasUncheckedSkills);
				runesBtn.SetExclaim(PlayerProfile.Current.hasUcheckedRunes);
			}

			var trialOptionUI = target as TrialOptionUI;

			// Buttons that are not trial options stop after the exclamation update.
			if (!trialOptionUI)
			{
				return;
			}

			// Crucible entries show a fixed description and hide every reward object.
			if(TGInRange.IsCrucible)
			{
				goalText.text = crucibleDescriptionString.GetLocalizedString();

				foreach (var obj in allRewardObjects)
				{
					obj.SetActive(false);
				}

				return;
			}

			var reward = TGInRange.GetReward(trialOptionUI.ID).ItemData;
			int rewardAmount = TGInRange.GetReward(trialOptionUI.ID).Amount;
			int timeLimit = TGInRange.GetTimeLimit(trialOptionUI.ID);
			string goal = TGInRange.GetGoalString(trialOptionUI.ID);
			string extraInfo = TGInRange.GetExtraInfo(trialOptionUI.ID);
			// Best time rounded to two decimals, e.g. 12.3456 becomes 12.35; zero means no time is
			// shown.
			double bestTime = Math.Round(TGInRange.GetBestTime(trialOptionUI.ID), 2);

			// A money reward of zero or less hides the whole reward section.
			if (reward.Kind == RewardKind.Money && rewardAmount <= 0)
			{
				foreach (var obj in allRewardObjects)
				{
					obj.SetActive(false);
				}
			}
			else
			{
				foreach (var obj in allRewardObjects)
				{
					obj.SetActive(true);
				}

				// Without an icon the image is disabled rather than keeping a previous sprite.
				if (reward.Icon)
				{
					rewardIcon.enabled = true;
					rewardIcon.sprite = reward.Icon;
					rewardIcon.SetNativeSize();
				}
				else
				{
					rewardIcon.enabled = false;
				}
			}

			// Extra info, when present, goes on its own line under the goal.
			if (!string.IsNullOrEmpty(extraInfo))
			{
				goal += "\n" + extraInfo;
			}

            // time limit
            if ((timeLimit > 0) || (bestTime > 0))
            {
                // adds spacing if theres both best time or time limit
                goal += "\n";
            }

            if (timeLimit > 0)
            {
				// E.g. a limit of 90 appends the localized label, " 90" and the seconds text,
				// wrapped in a colour tag.
				goal += "\n<color=#9BDCFF>" + timelimitString.GetLocalizedString() + " " + timeLimit.ToString() + secondsString.GetLocalizedString() + "</color>";
			}

			// best time
			if (bestTime > 0)
            {
				goal +="\n<color=#66FFC9>" + bestTimeString.GetLocalizedString() + " " + bestTime.ToString() + secondsString.GetLocalizedString() + "</color>";
			}

			goalText.text = goal;
			// Only money rewards append ": amount"; for other kinds the null adds nothing to the
			// name.
			rewardText.text = reward.DisplayName + (reward.Kind == RewardKind.Money ? $": {rewardAmount}" : null);
			// Completed trials grey out the reward text, title and icon, and the title switches to
			// the received wording.
			rewardText.color = TGInRange.IsTrialCompleted(trialOptionUI.ID) ? Color.gray : Color.white;
			if (TGInRange.IsTrialCompleted(trialOptionUI.ID))
			{
				rewardTitleText.color = Color.gray;
				rewardTitleText.text = rewardReceivedString.GetLocalizedString();
			}
			else
			{
				rewardTitleText.color = Color.white;
				rewardTitleText.text = rewardString.GetLocalizedString();
			}
			rewardText.SetNativeSize();
			rewardIcon.color = TGInRange.IsTrialCompleted(trialOptionUI.ID) ? Color.gray : Color.white;
		}
	}
}
