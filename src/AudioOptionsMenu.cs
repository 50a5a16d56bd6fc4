/*
 * Mirrors three volume preferences on menu sliders. Open loads the sliders from PlayerPreferences,
 * the three setters write slider changes back, and Close saves everything to disk.
 */
using UnityEngine;


public class AudioOptionsMenu : UIMenu
{
	[SerializeField]
	private MenuSlider soundSlider;

	[SerializeField]
	private MenuSlider musicSlider;

	[SerializeField]
	private MenuSlider ambienceSlider;

	public override void Open()
	{
		base.Open();
		// The sliders use ten times the stored value. A stored 0.7 shows as 7, and
		// SetSoundVolume(7) stores 0.7 back.
		soundSlider.SetValueWithoutNotify(PlayerPreferences.soundVolume * 10f);
		musicSlider.SetValueWithoutNotify(PlayerPreferences.musicVolume * 10f);
		ambienceSlider.SetValueWithoutNotify(PlayerPreferences.ambienceVolume * 10f);
	}

	public void SetSoundVolume(float value)
	{
		PlayerPreferences.soundVolume = value / 10f;
	}

	public void SetMusicVolume(float value)
	{
		PlayerPreferences.musicVolume = value / 10f;
	}

	public void SetAmbienceVolume(float value)
	{
		PlayerPreferences.ambienceVolume = value / 10f;
	}

	public override void Close()
	{
		base.Close();
		// The setters never save, so volume changes reach disk only here, after base.Close.
		PlayerPreferences.SaveToDisk();
	}
}
