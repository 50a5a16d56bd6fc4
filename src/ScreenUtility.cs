/*
 * Drives screen-wide effects from one scene instance: camera shake through Cinemachine Perlin
 * noise, crossfade and colour overlays, pillar-box bars, vignette and exposure, and post-process
 * volumes for low life, poison, damage, death and fury. Awake reads the scene's base vignette and
 * exposure, clears the static camera lists and subscribes to game events. Most handlers stop the
 * tween they own before starting a new one, so one tween drives each value at a time. The brain's
 * camera-activated event fills ActiveCameras and NoiseModules, and the static Shake coroutine
 * writes gains into those modules each frame, sharing static timer state with Shake(Screenshake).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Zalvavia;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ScreenUtility : Singleton<ScreenUtility>
{
	/// <summary>
	/// Shake state shared by Shake(Screenshake), the Shake coroutine and StopScreenShake; a
	/// shakeCurrentTime above zero is how Shake(Screenshake) tells that the coroutine is already
	/// running.
	/// </summary>
	private static float intensityMultiplier = 1;
	private static float frequencyMultiplier = 1;
	private static float shakeCurrentTime, shakeTotalTime;

	private const float DIALOGUE_VIGN_INTENSITY = 0.25f;
	private const float LOW_LIFE_PULSE_DURATION = .85f;
	private const float LOW_LIFE_EFFECT_MAX_DURATION = 7f;
	private const float DEATH_EFFECT_DURATION = 1f;
	private const float PILLAR_BOX_IN_DURATION = 1.2f, PILLAR_BOX_OUT_DURATION = 0.8f;
	/// <summary>
	/// Local heights of the bars: hidden at ±220 and shown at ±184, so each bar slides 36 units
	/// onto the screen.
	/// </summary>
	private const float PILLAR_BOX_HIDDEN_HEIGHT = 220, PILLAR_BOX_SHOWN_HEIGHT = 184;

	/// <summary>
	/// FormerlySerializedAs keeps values saved under the old field name; this duration is used by
	/// both fades unless a positive overrideDuration is passed.
	/// </summary>
	[FormerlySerializedAs("fadeInDuration")]
	[SerializeField]
	private float fadeDuration = 0.5f;

	/// <summary>
	/// Extra wait added only by FadeIn, on top of its delay argument.
	/// </summary>
	[FormerlySerializedAs("fadeInDelay")]
	[SerializeField]
	private float fadeDelay = 0.1f;

	/// <summary>
	/// Colour for the next fade; FadeIn uses it and then sets it back to black, so a custom colour
	/// lasts for one fade-in.
	/// </summary>
	private Color _crossfadeColor = Color.black;
	private static AnimationCurve intensity, frequency;
	private static Transform cameraTransform;
	private static Camera camera;

	/// <summary>
	/// Perlin modules of the cameras in ActiveCameras, added alongside them; a camera without the
	/// component adds a null entry, which CleanupActiveCameraList drops.
	/// </summary>
	private static readonly List<CinemachineBasicMultiChannelPerlin> NoiseModules = new List<CinemachineBasicMultiChannelPerlin>();
	private static readonly List<CinemachineVirtualCamera> ActiveCameras = new List<CinemachineVirtualCamera>();

	private Tween<float> currentCustomOverlayTween;
	private Tween<float> currentDamageTakenEffectsTween;
	private Tween<float> currentPoisonEffectsTween;
	private Tween<float> currentLowLifeTween;
	private Tween<float> currentFadeTween;
	private Tween<float> currentFuryTween;
	private Tween<float> currentVignetteTween;

	private CinemachineBrain _brain;
	/// <summary>
	/// Found once with FindObjectOfType and cached on the instance.
	/// </summary>
	private CinemachineBrain Brain => Instance._brain ??= FindObjectOfType<CinemachineBrain>();

	[SerializeField]
	private Image crossfadeImage, customOverlayImage;
	[SerializeField]
	private Transform pillarBoxBot, pillarBoxTop;
	[SerializeField]
	private Volume postProcess, damageTakenEffects, poisonFX, lowlifeEffects, deathFX;
	[SerializeField]
	private SpriteRenderer furyFX;
	[SerializeField]
	private AnimationCurve damageTakenEffectsCurve;
	private Vignette _vignette;
	private ColorAdjustments _brightness;
	/// <summary>
	/// Replaced in Awake with the profile's exposure when ColorAdjustments exists; brightness
	/// changes are added on top of it.
	/// </summary>
	private float _basePostExposureOnThisScene = 0.2f;
	private float _timeBecameLowLife;
	private bool _lowLifeEffectActive;
	private float _baseVignetteIntensityOnThisScene = 0;

	private static Vector3 _originalOffset;
	private static CinemachineFramingTransposer _offsettedCamera;
	private static Coroutine _camOffsetCoroutine;

	public static Camera MainCamera
	{
		get
		{
			// Unity's object comparison also treats a destroyed camera as missing, so it is looked
			// up again.
			if (!camera)
			{
				camera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
				if (!camera)
				{
					throw new System.NullReferenceException("Can't find camera with tag \"MainCamera\". There must be one.");
				}
			}

			return camera;
		}
	}

	public static Transform MainCameraTransform
	{
		get
		{
			if (!cameraTransform)
			{
				cameraTransform = MainCamera.transform;
			}

			return cameraTransform;
		}
	}

	private bool _initialized;
	public static Vector2 SmoothCameraVelocity;

	/// <summary>
	/// A zero offset returns at once and leaves any earlier offset in place; any other offset first
	/// restores the earlier one, so offsets never stack. Only the first active camera is moved,
	/// e.g. a tracked offset of (0,1,0) with offset (2,0) becomes (2,1,0) until
	/// RestoreCameraOffset.
	/// </summary>
	public static void SetCameraOffset(Vector2 offset)
	{
		if (offset == Vector2.zero)
		{
			return;
		}

		RestoreCameraOffset();

		_offsettedCamera = ActiveCameras.Count > 0 ? ActiveCameras[0]?.GetCinemachineComponent<CinemachineFramingTransposer>() : null;

		if (!_offsettedCamera)
		{
			return;
		}

		_originalOffset = _offsettedCamera.m_TrackedObjectOffset;
		_offsettedCamera.m_TrackedObjectOffset = _originalOffset + (Vector3)offset;
	}

	public static void RestoreCameraOffset()
	{
		// Does nothing when no offset is held, so calling it twice is harmless.
		if (_offsettedCamera)
		{
			_offsettedCamera.m_TrackedObjectOffset = _originalOffset;
			_offsettedCamera = null;
		}
	}

	/// <summary>
	/// Fixed 384 by 216 world rectangle, its corner taken from the camera position shifted by half
	/// that size on each axis.
	/// </summary>
	public static Rect ScreenRectWorldSpace => new Rect(MainCameraTransform.position.PlusX(-192).PlusY(-108), new Vector2(384, 216));

	private void Awake()
	{
		// Shake can call Awake before Unity does, so a second call returns here and nothing is
		// subscribed twice.
		if (_initialized)
		{
			return;
		}

		if (currentLowLifeTween)
		{
			currentLowLifeTween.Stop();
		}

		lowlifeEffects.weight = 0;

		if (currentPoisonEffectsTween)
		{
			currentPoisonEffectsTween.Stop();
		}

		poisonFX.weight = 0;

		if (currentDamageTakenEffectsTween)
		{
			currentDamageTakenEffectsTween.Stop();
		}

		damageTakenEffects.weight = 0;

		if (postProcess)
		{
			postProcess.profile.TryGet(out _vignette);
			postProcess.profile.TryGet(out _brightness);
		}

		// These lists are static and outlive a scene, so cameras from an earlier scene are dropped
		// here.
		ActiveCameras.Clear();
		NoiseModules.Clear();

		if (_vignette)
		{
			_baseVignetteIntensityOnThisScene = _vignette.intensity.value;
		}

		if (_brightness)
		{
			_basePostExposureOnThisScene = _brightness.postExposure.value;
		}

		shakeCurrentTime = 0; //Since this doesn't get called on-domain reload, the static variables must be set to default.
		// With a zero multiplier the first Shake's keep-current check at its start always fails,
		// so the first shake is never ignored.
		intensityMultiplier = 0;

		// Applies the stored brightness now; the handler does not read its argument, so null is
		// fine.
		OnBrightnessModifiedEvent(null);

		ResetPillarBox();

		Brain.m_CameraActivatedEvent.AddListener(OnCameraActivated);

		EventCenter.AddListener<FullScreenMenuOpenedEvent>(OnFullScreenMenuOpened);
		EventCenter.AddListener<FullScreenMenuClosedEvent>(OnFullScreenMenuClosed);
		EventCenter.AddListener<PlayerReachedLowLifeEvent>(OnPlayerReachLowLife);
		EventCenter.AddListener<PlayerDiedEvent>(OnPlayerDied);
		EventCenter.AddListener<PlayerNoLongerOnLowLifeEvent>(OnPlayerNoLongerOnLowLife);
		EventCenter.AddListener<PlayerTakenDamageEvent>(OnPlayerTakenDamage);
		EventCenter.AddListener<PlayerPoisonedEvent>(OnPlayerPoisoned);
		EventCenter.AddListener<PlayerUnpoisonedEvent>(OnUnpoisoned);
		EventCenter.AddListener<FuryModeStartedEvent>(OnFuryModeStarted);
		EventCenter.AddListener<FuryModeEndedEvent>(OnFuryModeEnded);
		EventCenter.AddListener<BrightnessModifiedEvent>(OnBrightnessModifiedEvent);

		_initialized = true;
	}

	private readonly List<BloomFlashEffect> _activeBloomEffects = new List<BloomFlashEffect>();

	public static void RegisterBloom(BloomFlashEffect fx)
	{
		// Effects are kept until CleanupExpiredBlooms drops those no longer running.
		Instance._activeBloomEffects.Add(fx);
	}

	void CleanupExpiredBlooms()
	{
		// Loops over a copy so items can be removed from the list mid-loop.
		foreach (BloomFlashEffect b in _activeBloomEffects.ToList())
		{
			if (!b.Running)
			{
				_activeBloomEffects.Remove(b);
			}
		}
	}

	void OnFullScreenMenuOpened(FullScreenMenuOpenedEvent e)
	{
		// Finished effects are dropped first so only running ones are hidden, and then shown again
		// when the menu closes.
		Instance.CleanupExpiredBlooms();
		foreach (BloomFlashEffect b in _activeBloomEffects)
		{
			if (b.gameObject.activeSelf)
			{
				b.gameObject.SetActive(false);
			}

		}

		foreach (ParticleSystem f in CanvasUtility.HUD_FX)
		{
			if (f.gameObject.activeSelf)
			{
				f.gameObject.SetActive(false);
			}
		}

	}
	void OnFullScreenMenuClosed(FullScreenMenuClosedEvent e)
	{
		foreach (BloomFlashEffect b in _activeBloomEffects)
		{
			if (!b.gameObject.activeSelf)
			{
				b.gameObject.SetActive(true);
			}
		}

		foreach (ParticleSystem f in CanvasUtility.HUD_FX)
		{
			if (!f.gameObject.activeSelf)
			{
				f.gameObject.SetActive(true);
			}
		}
	}


	void OnBrightnessModifiedEvent(BrightnessModifiedEvent e)
	{
		if (_brightness)
		{
			// Exposure is the scene base plus a quarter of the brightness setting, e.g. base 0.2
			// and brightness 2 give 0.7; the override is off only when the sum is exactly zero.
			float amountToChange = _basePostExposureOnThisScene + PlayerPreferences.brightness / 4f;
			_brightness.postExposure.value = _basePostExposureOnThisScene + (PlayerPreferences.brightness / 4f);
			_brightness.postExposure.overrideState = amountToChange != 0;
		}
	}
	void OnFuryModeEnded(FuryModeEndedEvent e)
	{
		if (currentFuryTween)
		{
			currentFuryTween.Stop();
		}

		// Fades from whatever alpha the pulse had reached down to zero over half a second.
		currentFuryTween = Tween<float>.From(furyFX.color.a).To(0).ForTime(0.5f).WithType(TweenType.EaseIn);
		furyFX.TweenAlpha(currentFuryTween);
	}

	void OnFuryModeStarted(FuryModeStartedEvent e)
	{
		// Parented to the camera at a fixed depth so the effect follows the view.
		furyFX.transform.SetParent(MainCameraTransform);
		furyFX.transform.localPosition = Vector3.zero.WithZ(820.3414f);
		if (currentFuryTween)
		{
			currentFuryTween.Stop();
		}

		// Alpha pulses between 0.1 and 0.15 forever on unscaled time, so it keeps moving while the
		// game is paused.
		currentFuryTween = Tween<float>.From(0.1f).To(0.15f).ForTime(0.9f).WithType(TweenType.PingPong).Loop().UnscaledTime();
		furyFX.TweenAlpha(currentFuryTween);
	}

	private void ResetPillarBox()
	{
		pillarBoxTop.localPosition = new Vector3(0, PILLAR_BOX_HIDDEN_HEIGHT, 0);
		pillarBoxBot.localPosition = new Vector3(0, -PILLAR_BOX_HIDDEN_HEIGHT, 0);
	}

	private void OnPlayerReachLowLife(PlayerReachedLowLifeEvent e)
	{
		// The flag keeps repeated events from restarting the pulse and its seven-second timer.
		if (_lowLifeEffectActive)
		{
			return;
		}

		currentLowLifeTween?.Stop();

		_timeBecameLowLife = Time.time;
		// Volume weight pulses between 0.77 and 1 every 0.85 seconds until
		// OnPlayerNoLongerOnLowLife or the timeout in Update ends it.
		currentLowLifeTween = Tween<float>.From(0.55f + 0.22f).To(1).ForTime(LOW_LIFE_PULSE_DURATION).WithType(TweenType.PingPong).Loop();
		TweenUtility.TweenVolumeWeight(lowlifeEffects, currentLowLifeTween);
		_lowLifeEffectActive = true;
	}

	private void OnPlayerDied(PlayerDiedEvent e)
	{
		// Weight jumps to 1 and eases to 0 over one second on unscaled time; no earlier tween is
		// stopped here.
		Tween<float> deathEffectTween = Tween<float>.From(1).To(0).ForTime(DEATH_EFFECT_DURATION).WithType(TweenType.EaseOut).UnscaledTime();
		TweenUtility.TweenVolumeWeight(deathFX, deathEffectTween);
	}

	private void OnPlayerNoLongerOnLowLife(PlayerNoLongerOnLowLifeEvent e)
	{
		if (!_lowLifeEffectActive)
		{
			return;
		}

		if (currentLowLifeTween != null)
		{
			// The new tween is built before the old one is stopped so its progress can still be
			// read; the start weight is estimated from it, e.g. progress 0.5 gives 0.885, then
			// eased to zero over 0.85 seconds.
			Tween<float> newTween = Tween<float>.From(Mathf.Lerp(0.55f + 0.22f, 1, currentLowLifeTween.progress)).To(0).ForTime(LOW_LIFE_PULSE_DURATION).WithType(TweenType.EaseInOut);
			currentLowLifeTween.Stop();

			currentLowLifeTween = newTween;
			TweenUtility.TweenVolumeWeight(lowlifeEffects, currentLowLifeTween);
		}
		else
		{
			lowlifeEffects.weight = 0;
		}

		_lowLifeEffectActive = false;
	}

	private void Update()
	{
		SmoothCameraVelocity = Vector3.zero;
		var d = (Vector2)MainCamera.velocity;
		SmoothCameraVelocity = Vector2.Lerp(SmoothCameraVelocity, d, Time.deltaTime * 3);

		// Low life ends on its own seven seconds after it began, even without an event.
		if (_lowLifeEffectActive && _timeBecameLowLife + LOW_LIFE_EFFECT_MAX_DURATION < Time.time)
		{
			OnPlayerNoLongerOnLowLife(null);
		}
	}

	private void OnDisable() => Brain.m_CameraActivatedEvent.RemoveListener(OnCameraActivated);

	private void OnCameraActivated(ICinemachineCamera incoming, ICinemachineCamera outgoing)
	{
		// Cameras that stopped being live are dropped before the new ones are added.
		CleanupActiveCameraList();

		if (incoming is CinemachineVirtualCameraBase incomingBase)
		{
			if (incomingBase is CinemachineVirtualCamera cvc)
			{
				// Contains keeps a camera and its Perlin module from being listed twice.
				if (!ActiveCameras.Contains(cvc))
				{
					ActiveCameras.Add(cvc);
					NoiseModules.Add(cvc.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>());
				}
			}

			if (incomingBase is CinemachineMixingCamera cmc)
			{
				// A mixing camera adds each child camera, since the children carry the noise
				// modules.
				foreach (CinemachineVirtualCamera virtualCamera in cmc.ChildCameras)
				{
					if (!ActiveCameras.Contains(virtualCamera))
					{
						ActiveCameras.Add(virtualCamera);
						NoiseModules.Add(virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>());
					}
				}
			}
		}
	}

	private void CleanupActiveCameraList()
	{
		var camerasToRemove = new List<CinemachineVirtualCamera>();
		// Collected first and removed afterwards, because the list cannot change while it is
		// enumerated.
		foreach (CinemachineVirtualCamera cvc in ActiveCameras)
		{
			if (!Brain.IsLive(cvc))
			{
				camerasToRemove.Add(cvc);
			}
		}

		foreach (CinemachineVirtualCamera toRemove in camerasToRemove)
		{
			if (toRemove)
			{
				var perlin = toRemove.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
				if (perlin)
				{
					// Cameras that are no longer live are reset to rest values before they are
					// dropped, so an old shake does not stay on them if they become live again. A
					// camera with no Perlin component is dropped without a reset.
					perlin.m_AmplitudeGain = 0;
					perlin.m_FrequencyGain = 60;
					NoiseModules.Remove(perlin);
				}
			}

			ActiveCameras.Remove(toRemove);
		}

		// Drops entries that are null or destroyed, including those from cameras without a Perlin
		// component.
		NoiseModules.RemoveAll(n => !n);
	}

	public static void Shake(Screenshake settings)
	{
		if (!Instance._initialized)
		{
			Instance.Awake(); //Some objects may try to call this method before Awake() is ran
		}

		// A setting of zero or below turns shake off.
		if (PlayerPreferences.screenshakeIntensity <= 0)
		{
			return;
		}

		if (!Application.isPlaying) //just in case
		{
			return;
		}

		//reduce screenshake if on low screenshake setting.
		float overridenIntensityMultiplier = PlayerPreferences.screenshakeIntensity == 1 ? settings.intensityMultiplier * 0.667f : settings.intensityMultiplier;

		// A strong shake with more than a quarter second left is kept when it is over 1.3 times
		// the new one, e.g. a running multiplier of 2 against a new 1 ignores the new shake.
		if (shakeTotalTime - shakeCurrentTime > 0.25f && intensityMultiplier > overridenIntensityMultiplier * 1.3f)
		{
			return;
		}

		intensity = settings.intensityCurve;
		frequency = settings.frequencyCurve;
		intensityMultiplier = overridenIntensityMultiplier;
		frequencyMultiplier = settings.frequencyMultiplier;
		shakeTotalTime = settings.duration;
		if (shakeCurrentTime <= 0)
		{
			Instance.StartCoroutine(Shake());
		}
		else //if it's > 0, the coroutine is already running and keeps going from the reset timer with the new settings.
		{
			shakeCurrentTime = 0.01f;
		}
	}

	public static void SetCrossfadeColor(Color c)
	{
		Instance._crossfadeColor = c;
	}

	public static void FadeOut(System.Action callback = null, float delay = 0, float overrideDuration = 0)
	{
		// Only the colour changes here; the alpha stays where it is until the tween takes it from
		// 0 to 1.
		Instance.crossfadeImage.color = Instance._crossfadeColor.WithA(Instance.crossfadeImage.color.a);
		Instance.currentFadeTween = Instance.crossfadeImage.TweenAlpha(Tween.From(0).To(1).ForTime(overrideDuration > 0 ? overrideDuration : Instance.fadeDuration).In(delay).Callback(callback).WithType(TweenType.EaseIn).UnscaledTime());
	}

	public static void FadeIn(System.Action callback = null, float delay = 0, float overrideDuration = 0)
	{
		// Starts fully opaque in the chosen colour and fades to clear after delay plus fadeDelay.
		Instance.crossfadeImage.color = Instance._crossfadeColor;
		Instance._crossfadeColor = Color.black;
		Instance.currentFadeTween = Instance.crossfadeImage.TweenAlpha(Tween.From(1).To(0).ForTime(overrideDuration > 0 ? overrideDuration : Instance.fadeDuration).In(delay + Instance.fadeDelay).Callback(callback).WithType(TweenType.EaseIn).UnscaledTime());
	}

	public static void FadeOutInstantly()
	{
		Instance.crossfadeImage.color = Instance._crossfadeColor;
	}

	public static void FadeInInstantly()
	{
		Instance.crossfadeImage.color = Color.clear;
	}

	public static void FadeInInstantlyOverride()
	{
		// Running tweens are stopped first so they cannot overwrite the cleared colours on their
		// next step.
		if (Instance.currentFadeTween)
		{
			Instance.currentFadeTween.Stop();
		}

		if (Instance.currentCustomOverlayTween)
		{
			Instance.currentCustomOverlayTween.Stop();
		}

		Instance.crossfadeImage.color = Color.clear;
		Instance.customOverlayImage.color = Color.clear;
	}

	public static void ForceSetOverlayColor(Color col)
	{
		// Stops both tweens so the forced colour stays until something else changes it.
		if (Instance.currentFadeTween)
		{
			Instance.currentFadeTween.Stop();
		}

		if (Instance.currentCustomOverlayTween)
		{
			Instance.currentCustomOverlayTween.Stop();
		}

		Instance.crossfadeImage.color = Color.clear;
		Instance.customOverlayImage.color = col;
	}

	public static void PlayOverlayColor(Color color, Tween<float> tween, bool overrideCurrent)
	{
		// With a tween still set and overrideCurrent false the request is dropped; with it true
		// the old tween is stopped and replaced.
		if (Instance.currentCustomOverlayTween)
		{
			if (overrideCurrent)
			{
				Instance.currentCustomOverlayTween.Stop();
			}
			else
			{
				return;
			}
		}

		// Alpha is set to zero so the tween starts from invisible in the new colour.
		Instance.customOverlayImage.color = color.WithA(0);
		Instance.customOverlayImage.TweenAlpha(tween);
		Instance.currentCustomOverlayTween = tween;
	}

	public static void PlayOverlayGradient(Gradient gradient, Tween<float> tween, bool overrideCurrent)
	{
		if (Instance.currentCustomOverlayTween)
		{
			if (overrideCurrent)
			{
				Instance.currentCustomOverlayTween.Stop();
			}
			else
			{
				return;
			}
		}

		// Starts at the gradient's first colour before the tween walks through it.
		Instance.customOverlayImage.color = gradient.Evaluate(0);
		Instance.customOverlayImage.TweenColorByGradient(gradient, tween);
		Instance.currentCustomOverlayTween = tween;
	}

	private void OnPlayerPoisoned(PlayerPoisonedEvent a)
	{
		if (currentPoisonEffectsTween)
		{
			currentPoisonEffectsTween.Stop();
		}

		// Poison effect rises to full weight in 0.15 seconds.
		currentPoisonEffectsTween = Tween.From(0).To(1).ForTime(0.15f).WithType(TweenType.EaseOut);
		TweenUtility.TweenVolumeWeight(Instance.poisonFX, currentPoisonEffectsTween);
	}

	private void OnUnpoisoned(PlayerUnpoisonedEvent a)
	{
		if (currentPoisonEffectsTween)
		{
			currentPoisonEffectsTween.Stop();
		}

		// Fades from the current weight, so an unfinished rise does not jump.
		currentPoisonEffectsTween = Tween.From(Instance.poisonFX.weight).To(0).ForTime(0.3f).WithType(TweenType.EaseOut);
		TweenUtility.TweenVolumeWeight(Instance.poisonFX, currentPoisonEffectsTween);
	}

	public void PlayDamageTakenFX(float delay)
	{
		// A delay of zero or less plays the effect at once; a longer one waits in scaled time.
		if (delay <= 0)
		{
			OnPlayerTakenDamage(null);
			return;
		}

		StartCoroutine(DelayedPlayerDamageFX());

		IEnumerator DelayedPlayerDamageFX()
		{
			yield return new WaitForSeconds(delay);
			OnPlayerTakenDamage(null);
		}
	}

	public void PlayLowLifeFX()
	{
		OnPlayerReachLowLife(null); //Null because the method checks nothing in the event args yet
	}

	private void OnPlayerTakenDamage(PlayerTakenDamageEvent e)
	{
		if (currentDamageTakenEffectsTween)
		{
			currentDamageTakenEffectsTween.Stop();
		}

		// A hit of 1 or less peaks at 0.7 over 0.4 seconds; a larger hit or a null event peaks at
		// 1 over 0.55 seconds, with the serialized curve shaping the rise.
		currentDamageTakenEffectsTween = Tween.From(0).To(e != null && e.Damage <= 1 ? 0.7f : 1).ForTime(e != null && e.Damage <= 1 ? 0.4f : 0.55f).ForValue(x => Instance.damageTakenEffects.weight = x).WithCurve(Instance.damageTakenEffectsCurve).Begin();
	}

	public static void TweenVignetteForScenario(float duration)
	{
		if (!Instance._vignette)
		{
			return;
		}

		if (Instance.currentVignetteTween)
		{
			Instance.currentVignetteTween.Stop();
		}

		// Intensity and smoothness are both set to the same tweened value, moving from the current
		// intensity to 0.25.
		Instance.currentVignetteTween = Tween.From(Instance._vignette.intensity.value).To(DIALOGUE_VIGN_INTENSITY).ForTime(duration).ForValue(x => Instance._vignette.intensity.value = Instance._vignette.smoothness.value = x).WithType(TweenType.EaseInOut).Begin();
	}

	public static void TweenVignetteRestore(float duration)
	{
		if (!Instance._vignette)
		{
			return;
		}

		if (Instance.currentVignetteTween)
		{
			Instance.currentVignetteTween.Stop();
		}

		// Returns to the intensity read from the profile in Awake.
		Instance.currentVignetteTween = Tween.From(Instance._vignette.intensity.value).To(Instance._baseVignetteIntensityOnThisScene).ForTime(duration).ForValue(x => Instance._vignette.intensity.value = Instance._vignette.smoothness.value = x).WithType(TweenType.EaseInOut).Begin();
	}

	public static void PillarBoxIn()
	{
		// Bars are enabled first because PillarBoxOut leaves them inactive.
		Instance.pillarBoxTop.gameObject.SetActive(true);
		Instance.pillarBoxBot.gameObject.SetActive(true);

		var topTween = Tween.From(PILLAR_BOX_HIDDEN_HEIGHT).To(PILLAR_BOX_SHOWN_HEIGHT).ForTime(PILLAR_BOX_IN_DURATION).WithType(TweenType.EaseInOut).UnscaledTime();
		var botTween = Tween.From(-PILLAR_BOX_HIDDEN_HEIGHT).To(-PILLAR_BOX_SHOWN_HEIGHT).ForTime(PILLAR_BOX_IN_DURATION).WithType(TweenType.EaseInOut).UnscaledTime();

		TweenUtility.TweenLocalPosition(Instance.pillarBoxTop, null, topTween);
		TweenUtility.TweenLocalPosition(Instance.pillarBoxBot, null, botTween);
	}

	public static void PillarBoxOut()
	{
		// Runs from the bottom tween's callback and hides both bars; both tweens share one
		// duration.
		void SetInactive()
		{
			Instance.pillarBoxTop.gameObject.SetActive(false);
			Instance.pillarBoxBot.gameObject.SetActive(false);
		}

		var topTween = Tween.From(PILLAR_BOX_SHOWN_HEIGHT).To(PILLAR_BOX_HIDDEN_HEIGHT).ForTime(PILLAR_BOX_OUT_DURATION).WithType(TweenType.EaseInOut).UnscaledTime();
		var botTween = Tween.From(-PILLAR_BOX_SHOWN_HEIGHT).To(-PILLAR_BOX_HIDDEN_HEIGHT).ForTime(PILLAR_BOX_OUT_DURATION).WithType(TweenType.EaseInOut).UnscaledTime().Callback(SetInactive);

		TweenUtility.TweenLocalPosition(Instance.pillarBoxTop, null, topTween);
		TweenUtility.TweenLocalPosition(Instance.pillarBoxBot, null, botTween);
	}

	public static void StopScreenShake()
	{
		// Zeroing both timers ends the coroutine's loop on its next check, and the gains are reset
		// here at once.
		shakeCurrentTime = 0;
		shakeTotalTime = 0;

		foreach (CinemachineBasicMultiChannelPerlin noises in NoiseModules)
		{
			if (noises)
			{
				noises.m_AmplitudeGain = 0.0f;
				// Amplitude 0 and frequency 60 are the rest values this class uses wherever a
				// shake ends.
				noises.m_FrequencyGain = 60f;
			}
		}
	}

	private static IEnumerator Shake()
	{
		Instance.CleanupActiveCameraList();
		while (shakeCurrentTime < shakeTotalTime)
		{
			// Normalised time into the curves, e.g. 0.25 seconds into a 0.5-second shake gives
			// 0.5.
			float t = shakeCurrentTime / shakeTotalTime;
			foreach (CinemachineBasicMultiChannelPerlin noises in NoiseModules)
			{
				if (noises)
				{
					noises.m_AmplitudeGain = intensity.Evaluate(t) * intensityMultiplier;
					noises.m_FrequencyGain = frequency.Evaluate(t) * frequencyMultiplier;
				}
			}
			// Advances by scaled time, so the shake stops while time scale is zero; a new Shake
			// call can set this back to 0.01 and restart the curves.
			shakeCurrentTime += Time.deltaTime;
			yield return null;
		}
		// Zero marks the coroutine as finished, so the next Shake call starts a new one.
		shakeCurrentTime = 0;
		shakeTotalTime = 0;
		foreach (CinemachineBasicMultiChannelPerlin noises in NoiseModules)
		{
			if (noises)
			{
				noises.m_AmplitudeGain = 0.0f;
				noises.m_FrequencyGain = 60f;
			}
		}
	}
}
