/*
 * Shows or hides the on-screen control hints according to the player's display preference. Attack,
 * dash and block are shown only in ShowAll mode and only while the bottom-left flag allows it. The
 * preference event and the CanBotLeftBeShown setter both refresh the hints.
 */
using UnityEngine;


public class IngameControlsDisplay : Singleton<IngameControlsDisplay> {
	[SerializeField] private GameObject skill1, skill2, attack, dash, block, switchWeap;

	/// <summary>
	/// Sets the flag and refreshes at once. Does nothing when no instance exists.
	/// </summary>
	public static bool CanBotLeftBeShown {
		set {
			if (Instance) {
				Instance.canBotLeftBeShown = value;
				Instance.OnChange();
			}
		}
	}

	/// <summary>
	/// Sets the flag without refreshing, so it only takes effect at the next OnChange.
	/// </summary>
	public static bool CanBotLeftBeShownSilent {
		set {
			if (Instance) {
				Instance.canBotLeftBeShown = value;
			}
		}
	}

	bool canBotLeftBeShown = true;

	void Awake() {
		EventCenter.AddListener<IngameControlsDisplayModeChangedEvent>(OnChange);
		OnChange();
	}

	void OnDestroy() {
		EventCenter.RemoveListener<IngameControlsDisplayModeChangedEvent>(OnChange);
	}

	/// <summary>
	/// The event parameter defaults to null so Awake and the setter can call this directly.
	/// </summary>
	void OnChange(IngameControlsDisplayModeChangedEvent e = null) {
		switch (PlayerPreferences.controlsIngameDisplayMode) {
			case ControlsIngameDisplayMode.ShowAll:
				skill1.SetActive(true);
				skill2.SetActive(true);
				switchWeap.SetActive(true);
				if (!canBotLeftBeShown) {
					attack.SetActive(false);
					dash.SetActive(false);
					if (block) block.SetActive(false);
				}
				else {
					attack.SetActive(true);
					dash.SetActive(true);
					if (block) block.SetActive(true);
				}
				break;
			// Any unlisted mode falls through to the skills-only layout.
			default:
			case ControlsIngameDisplayMode.ShowOnlySkills:
				skill1.SetActive(true);
				skill2.SetActive(true);
				attack.SetActive(false);
				dash.SetActive(false);
				if (block) block.SetActive(false);
				switchWeap.SetActive(false);
				break;
		}
	}
}
