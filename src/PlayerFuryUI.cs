/*
 * Drives two HUD groups: a fury bar that tracks the player's Fury proportion and a combo counter
 * fed by combo events. Awake hides both groups, subscribes to the fury stat and to the combo and
 * fury mode events, then calls UpdateFuryUI once to set the starting state. The combo group fades
 * in on each added combo, pops its scale and schedules a fade-out through one restartable
 * coroutine held in _hideCor. Fury mode start and end switch the text colors, a looping corner
 * glow and the ready events.
 */
using System.Collections;
using Zalvavia;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UltEvents;

public class PlayerFuryUI : Singleton<PlayerFuryUI>
{
    private Combat.Fury _fury;
    [SerializeField]
    private CanvasGroup canvasGroupFury;
    [SerializeField]
    private CanvasGroup canvasGroupCombo;
    [SerializeField]
    private AnimationCurve scaleAnimCurve;
    [SerializeField]
    private Image barFill;
    [SerializeField]
    private Transform scalableRoot;
    [SerializeField]
    private TMP_Text text;
    [SerializeField]
    private TMP_Text textX;
    [SerializeField]
    private float scaleAnimTime = 0.15f;
    [SerializeField]
    private UltEvent onBecomeReady;
    [SerializeField]
    private UltEvent onBecomeNotReady;
    [SerializeField]
    private Image mask;
    [SerializeField]
    private Color minFuryColor;
    [SerializeField]
    private Color maxFuryColor;
    [SerializeField]
    private GenericEffect furyFullFX;
    [SerializeField]
    private SpriteRenderer furyModeCornerGlow;
    private Color _originColor;
    private Tween<float> _comboAlphaTween;
    private Tween<float> _furyAlphaTween;
    private Tween<float> _comboScaleTween;
    private Tween<float> _furyModeGlowAlphaTween;
    private Color _furyColor = new Color(1f, 0.6f, 0.2f);
    private bool _showingCombo;
    private Coroutine _hideCor;
    [SerializeField]
    private ParticleSystem barFullParticles;
    /// <summary>
    /// World position of the bar fill, read through the singleton instance.
    /// </summary>
    public static Vector2 CenterPosition => Instance.barFill.transform.position;

    private void Awake()
    {
        canvasGroupCombo.alpha = 0f;
        canvasGroupFury.alpha = 0f;
        _fury = LevelManager.Player.Fury;
        _fury.ProportionChanged += UpdateFuryUI;
        _originColor = text.color;
        EventCenter.AddListener<ComboCounterAddedEvent>(OnComboAdded);
        EventCenter.AddListener<ComboCounterDroppedEvent>(OnComboCounterDropped);
        EventCenter.AddListener<FuryModeStartedEvent>(OnFuryModeStarted);
        EventCenter.AddListener<FuryModeEndedEvent>(OnFuryModeEnded);
        UpdateFuryUI(0f);
    }

    private void OnComboAdded(ComboCounterAddedEvent e)
    {
        if (ComboCounter.CurrentCombo > 0)
        {
            // The first combo fades the group in over 0.1 seconds; later ones call ShowCombo with
            // zero, which only snaps the alpha to full if a fade-out had begun.
            if (!_showingCombo)
            {
                ShowCombo();
            }
            else
            {
                ShowCombo(0f);
            }
            text.text = ComboCounter.CurrentCombo.ToString();
            AnimateScale();
            if (_hideCor != null)
            {
                StopCoroutine(_hideCor);
            }
            // Each new combo cancels the pending hide, so the group stays up until 3.5 seconds
            // pass with no new combo, then fades over 2 seconds.
            _hideCor = StartCoroutine(HideCombo(2f, 3.5f));
        }
    }

    private void OnComboCounterDropped(ComboCounterDroppedEvent e)
    {
        // During a level transition a dropped combo leaves the group as it is.
        if (LevelManager.IsTransitioning)
        {
            return;
        }
        if (_hideCor != null)
        {
            StopCoroutine(_hideCor);
        }
        _hideCor = StartCoroutine(HideCombo(0.33f, 0f));
    }

    private void UpdateFuryUI(float f)
    {
        // When the profile has no fury mode effect in either slot, the bar is never updated and
        // stays at the zero alpha set in Awake.
        if (PlayerProfile.Current.FuryModeEffectA == Combat.FuryModeEffect.None && PlayerProfile.Current.FuryModeEffectB == Combat.FuryModeEffect.None)
        {
            return;
        }
        // Outside fury mode the group fades out once fury reaches zero, and fades in once fury
        // rises above zero while the group is fully transparent.
        if (!_fury.FuryModeActive)
        {
            if (_fury.PercentageFull <= 0f && canvasGroupFury.alpha > 0f)
            {
                if (_furyAlphaTween)
                {
                    _furyAlphaTween.Stop();
                }
                // At receives 1 minus the current alpha, the share of this 1 to 0 fade the group
                // has already covered; for example 0.6 at an alpha of 0.4.
                _furyAlphaTween = Tween<float>.From(1f).To(0f).ForTime(0.3f)
                    .At(1f - canvasGroupFury.alpha);
                TweenUtility.TweenAlpha(canvasGroupFury, _furyAlphaTween);
            }
            else if (_fury.PercentageFull > 0f && canvasGroupFury.alpha <= 0f)
            {
                if (_furyAlphaTween)
                {
                    _furyAlphaTween.Stop();
                }
                _furyAlphaTween = Tween<float>.From(0f).To(1f).ForTime(0.3f)
                    .At(canvasGroupFury.alpha);
                TweenUtility.TweenAlpha(canvasGroupFury, _furyAlphaTween);
            }
            // Bar color runs from minFuryColor when empty to maxFuryColor when full.
            barFill.color = Color.Lerp(minFuryColor, maxFuryColor, _fury.PercentageFull);
        }
        else if (_furyAlphaTween)
        {
            if (_furyAlphaTween)
            {
                _furyAlphaTween.Stop();
            }
            canvasGroupFury.alpha = 1f;
        }
        // The fill snaps to whole units of the bar width: with a width of 100 and 0.347 full,
        // 34.71 rounds to 35 for a fill of 0.35; the added 0.01 keeps exact halves from rounding
        // to an even lower value.
        barFill.fillAmount = Mathf.RoundToInt(Mathf.Clamp01(_fury.PercentageFull) * barFill.rectTransform.sizeDelta.x + 0.01f) / barFill.rectTransform.sizeDelta.x;
    }

    private void OnFuryModeStarted(FuryModeStartedEvent e)
    {
        if (_furyModeGlowAlphaTween)
        {
            _furyModeGlowAlphaTween.Stop();
        }
        // Unscaled time keeps the glow pulsing between 0.1 and 0.15 alpha when the time scale
        // changes; Loop repeats it until OnFuryModeEnded stops it.
        _furyModeGlowAlphaTween = Tween<float>.From(0.1f).To(0.15f).ForTime(0.6f)
            .WithType(TweenType.PingPong)
            .UnscaledTime()
            .Loop();
        TweenUtility.TweenAlpha(furyModeCornerGlow, _furyModeGlowAlphaTween);
        furyFullFX.Play();
        barFill.color = maxFuryColor;
        this.text.color = _furyColor;
        textX.color = _furyColor;
        onBecomeReady.Invoke();
    }

    private void OnFuryModeEnded(FuryModeEndedEvent e)
    {
        if (_furyModeGlowAlphaTween)
        {
            _furyModeGlowAlphaTween.Stop();
        }
        // The glow fades out from whatever alpha its loop had reached.
        if (furyModeCornerGlow.color.a > 0f)
        {
            _furyModeGlowAlphaTween = Tween<float>.From(furyModeCornerGlow.color.a).To(0f).ForTime(0.2f)
                .WithType(TweenType.EaseIn)
                .UnscaledTime();
            TweenUtility.TweenAlpha(furyModeCornerGlow, _furyModeGlowAlphaTween);
        }
        text.color = _originColor;
        textX.color = _originColor;
        onBecomeNotReady.Invoke();
        // UpdateFuryUI does not read its argument; this call restores the bar color and visibility
        // from the current fury state now that fury mode is off.
        UpdateFuryUI(0f);
    }

    private void ShowCombo(float fadeTime = 0.1f)
    {
        // An already fully visible group is left as is, which also leaves _showingCombo unchanged.
        if (canvasGroupCombo.alpha >= 1f)
        {
            return;
        }
        _showingCombo = true;
        if (_comboAlphaTween)
        {
            _comboAlphaTween.Stop();
        }
        // A zero or negative fade time snaps straight to full alpha.
        if (fadeTime <= 0f)
        {
            canvasGroupCombo.alpha = 1f;
            return;
        }
        _comboAlphaTween = Tween.From(0f).To(1f).ForTime(fadeTime)
            .At(canvasGroupCombo.alpha)
            .WithType(TweenType.EaseOut);
        TweenUtility.TweenAlpha(canvasGroupCombo, _comboAlphaTween);
    }

    private IEnumerator HideCombo(float fadeTime, float delay)
    {
        yield return new WaitForSeconds(delay);
        _showingCombo = false;
        if (_comboAlphaTween)
        {
            _comboAlphaTween.Stop();
        }
        if (fadeTime <= 0f)
        {
            canvasGroupCombo.alpha = 0f;
        }
        else
        {
            _comboAlphaTween = Tween.From(1f).To(0f).ForTime(fadeTime)
                .At(1f - canvasGroupCombo.alpha)
                .WithType(TweenType.EaseOut)
                .Callback(delegate
                {
                    _showingCombo = false;
                });
            TweenUtility.TweenAlpha(canvasGroupCombo, _comboAlphaTween);
        }
    }

    private void AnimateScale()
    {
        if (_comboScaleTween)
        {
            _comboScaleTween.Stop();
        }
        // The scale runs from 0 to 1 through scaleAnimCurve, so the curve shapes each combo bump.
        _comboScaleTween = Tween.From(0f).To(1f).ForTime(scaleAnimTime)
            .WithCurve(scaleAnimCurve);
        TweenUtility.TweenLocalScale(scalableRoot, _comboScaleTween);
    }
}
