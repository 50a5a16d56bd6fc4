/*
 * Shows a fading wave banner during crucible trials. Awake hides the canvas and listens for trial
 * starts. Only when the running group is a crucible does it subscribe to wave updates and to the
 * trial end, and the trial end removes both again. Each wave update rewrites the text and restarts
 * a two-second timer, and Update fades the banner out once that timer runs down.
 */
using Zalvavia;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

public class ArenaWaveUI : MonoBehaviour
{
	[SerializeField] private LocalizedString waveString;
	
	[SerializeField] private TMP_Text textField;
	[SerializeField] private CanvasGroup canvasGroup;

	private bool _shown;
	private float _timeLeft;
	
	private Tween<float> _alphaTween;
	private Tween<float> _scaleTween;

	private void Awake()
	{
		canvasGroup.alpha = 0;
		textField.text = string.Empty;
		EventCenter.AddListener<TrialStartEvent>(OnTrialBegin);
	}

	private void Update()
	{
		if (!_shown)
		{
			return;
		}

		// The countdown uses scaled deltaTime while the fades use unscaled time. An update at 1.5
		// s resets the timer to 2, so the banner stays up two seconds past the latest wave.
		if (_timeLeft <= 0)
		{
			FadeOut();
		}
		else
		{
			_timeLeft -= Time.deltaTime;
		}
	}

	private void OnTrialBegin(TrialStartEvent e)
	{
		if (!TrialGroup.CurrentRunning || !TrialGroup.CurrentRunning.IsCrucible)
		{
			return;
		}
		
		EventCenter.AddListener<TrialWaveSetUpdated>(ShowWave);
		EventCenter.AddListener<TrialEndEvent>(OnTrialEnd);
	}

	private void OnTrialEnd(TrialEndEvent e)
	{
		EventCenter.RemoveListener<TrialWaveSetUpdated>(ShowWave);
		EventCenter.RemoveListener<TrialEndEvent>(OnTrialEnd);
	}

	private void ShowWave(TrialWaveSetUpdated e)
	{
		textField.text = waveString.GetLocalizedString() + e.WaveSet;
		_timeLeft = 2;
		
		if (_shown)
		{
			return;
		}
		
		FadeIn();
	}
	
	private void FadeIn()
	{
		if (_alphaTween)
		{
			_alphaTween.Stop();
		}

		_alphaTween = Tween.From(0f).To(1f).ForTime(.3f).UnscaledTime();

		TweenUtility.TweenAlpha(canvasGroup, _alphaTween);

		_shown = true;
	}
	
	private void FadeOut()
	{
		if (_alphaTween)
		{
			_alphaTween.Stop();
		}

		_alphaTween = Tween.From(1f).To(0f).ForTime(1f).UnscaledTime();
		
		TweenUtility.TweenAlpha(canvasGroup, _alphaTween);

		_shown = false;
	}
}
