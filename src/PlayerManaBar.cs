/*
 * Draws the player's mana bar, which grows by one extra mid section per collected mana orb plus
 * the artifact bonus and splits its fill across the base fill image and one copied fill per group
 * of CollectiblesPerBaseMaxValue sections. ReconstructBar rebuilds that layout at Start and on
 * each max mana change, then refreshes the fills; OnStatChange refreshes them on every mana
 * change. A mana value of 500 or more counts as ready and turns on the particles and the
 * activeWhenReady objects, with a flash and onBecomeReady when crossing upward.
 */
using System.Collections.Generic;
using Zalvavia;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UltEvents;

public class PlayerManaBar : Singleton<PlayerManaBar>
{
    /// <summary>
    /// Shader property used for the flash overlay when mana jumps up.
    /// </summary>
    private readonly int addedColorProp = Shader.PropertyToID("_AddedColor");
    [FormerlySerializedAs("rageFullParticles")]
    [SerializeField]
    private ParticleSystem manaFullParticles;
    [SerializeField]
    private float becomeReadyTriggerCooldown = 3f;
    [SerializeField]
    private EffectBase outOfManaFX;
    private float _lastTimeBecameReady;
    [SerializeField]
    private UltEvent onBecomeReady;
    [SerializeField]
    private GameObject[] activeWhenReady;
    [SerializeField]
    private Image barFill;
    [SerializeField]
    private RectTransform barGlow;
    [SerializeField]
    private RectTransform midSection;
    [SerializeField]
    private RectTransform endSection;
    [SerializeField]
    private RectTransform fillBackground;
    [SerializeField]
    private List<GameObject> baseMaxManaSeparators;
    [SerializeField]
    private RectTransform cooldownGroup;
    private const float SeparatorWidth = 3f;
    private Color _originColor;
    private Tween<Color> _colorTween;
    private Tween<float> _flashTween;
    private Tween<float> _currentFadeTween;
    private readonly List<RectTransform> _extraMidSectionsList = new List<RectTransform>();
    private readonly List<Image> _extraBarFillsList = new List<Image>();
    private Combat.Rage _mana;
    private Material _fillMat;
    public static Vector2 manaCrystalPosition => Instance.manaFullParticles.transform.position;
    private float _lastTimePlayedOOF;

    private void Start()
    {
        _fillMat = barFill.material;
        // The overlay keeps its hue but starts fully transparent, so nothing shows until
        // UpdateBarFills tweens it.
        _fillMat.SetColor(addedColorProp, _fillMat.GetColor(addedColorProp).WithA(0f));
        _mana = LevelManager.Player.Rage;
        _mana.ProportionChanged += OnStatChange;
        EventCenter.AddListener<UseSkillOutOfManaEvent>(OnOutOfMana);
        EventCenter.AddListener<MaxManaChangedEvent>(OnMaxManaChange);
        // The starting ready state is set directly, without the flash or onBecomeReady.
        SetReadinessStateDisplay(_mana.CurrentValue >= 500);
        ReconstructBar();
    }

    private void OnOutOfMana(UseSkillOutOfManaEvent e)
    {
        // Repeated out-of-mana attempts play the effect at most once every 0.45 seconds.
        if (!(_lastTimePlayedOOF + 0.45f > Time.time))
        {
            outOfManaFX.Play();
            _lastTimePlayedOOF = Time.time;
        }
    }

    private void OnMaxManaChange(MaxManaChangedEvent e)
    {
        ReconstructBar();
    }

    private void ReconstructBar()
    {
        // Extras from the previous layout are destroyed and separators hidden so the counts can
        // change in either direction.
        foreach (Image extraBarFill in _extraBarFillsList)
        {
            Destroy(extraBarFill.gameObject);
        }
        foreach (RectTransform extraMidSections in _extraMidSectionsList)
        {
            Destroy(extraMidSections.gameObject);
        }
        foreach (GameObject baseMaxManaSeparator in baseMaxManaSeparators)
        {
            baseMaxManaSeparator.SetActive(value: false);
        }
        _extraBarFillsList.Clear();
        _extraMidSectionsList.Clear();
        Vector2 sectionPos = midSection.anchoredPosition.PlusX(midSection.sizeDelta.x);
        int sectionCount = PlayerProfile.Current.manaOrbsCollected;
        if (ArtifactInventory.IsActive<ArtifactIncreaseMaxMana>())
        {
            sectionCount += ArtifactIncreaseMaxMana.INCREASE;
        }
        float baseFillWidth = barFill.rectTransform.sizeDelta.x;
        for (int i = 0; i < sectionCount; i++)
        {
            AddMidSection(sectionPos);
            sectionPos.x += midSection.sizeDelta.x;
            // The gap comes after the first section of each group, at every index divisible by
            // CollectiblesPerBaseMaxValue, so the number of gaps equals extraFillCount, which the
            // background width uses.
            if (i % Combat.Rage.CollectiblesPerBaseMaxValue == 0)
            {
                sectionPos.x += SeparatorWidth;
            }
        }
        // Ceiling of sectionCount/10: 0 gives 0, 1 to 10 give 1, 11 gives 2.
        int extraFillCount = ((sectionCount == 0) ? 0 : (1 + (sectionCount - 1) / Combat.Rage.CollectiblesPerBaseMaxValue));
        for (int j = 0; j < extraFillCount; j++)
        {
            Image image = Instantiate(barFill, barFill.transform.parent, worldPositionStays: false);
            image.transform.SetSiblingIndex(j + 1);
            _extraBarFillsList.Add(image);
            // Copies beyond the number of separators get no separator.
            if (j < baseMaxManaSeparators.Count)
            {
                baseMaxManaSeparators[j].SetActive(value: true);
            }
        }
        fillBackground.sizeDelta = fillBackground.sizeDelta.WithX(baseFillWidth + _extraMidSectionsList.Count * midSection.sizeDelta.x + extraFillCount * SeparatorWidth);
        endSection.anchoredPosition = sectionPos;
        // The end cap sits after the last section and the cooldown group 10 units further right.
        cooldownGroup.anchoredPosition = sectionPos.PlusX(10f);
        OnStatChange(0f);
        void AddMidSection(Vector2 pos)
        {
            RectTransform rectTransform = Instantiate(midSection, midSection.parent);
            rectTransform.anchoredPosition = pos;
            _extraMidSectionsList.Add(rectTransform);
        }
    }

    private void OnStatChange(float proportionChange)
    {
        UpdateBarFills();
        // Fills always follow the stat, but ready effects are skipped in the first 0.2 seconds
        // after a level load and while stats are disabled, so the initial sync does not fire them.
        if (Time.timeSinceLevelLoad < 0.2f || CanvasUtility.StatsDisabled)
        {
            return;
        }
        UpdateReadyState();
    }

    private void UpdateBarFills()
    {
        // fillLeft is measured in whole bar widths. With CollectiblesPerBaseMaxValue 10 and 5
        // sections the factor is 1.5, so 80 percent gives 1.2: the base fill takes 1.0 and the
        // first copy 0.2.
        float fillLeft = _mana.PercentageFull * (1f + (float)(PlayerProfile.Current.manaOrbsCollected + (ArtifactInventory.IsActive<ArtifactIncreaseMaxMana>() ? ArtifactIncreaseMaxMana.INCREASE : 0)) / Combat.Rage.CollectiblesPerBaseMaxValue);
        barGlow.sizeDelta = barGlow.sizeDelta.WithX(20f + fillLeft * Combat.Rage.CollectiblesPerBaseMaxValue * midSection.sizeDelta.x);
        // Flooring to whole units of the bar width keeps the fill on pixel steps, and the 0.01
        // keeps a value like 19.9999 from dropping to 19; each image takes its share and the rest
        // carries on to the next copy.
        barFill.fillAmount = Mathf.FloorToInt(Mathf.Clamp01(fillLeft) * barFill.rectTransform.sizeDelta.x + 0.01f) / barFill.rectTransform.sizeDelta.x;
        fillLeft -= barFill.fillAmount;
        foreach (Image extraBarFill in _extraBarFillsList)
        {
            extraBarFill.fillAmount = Mathf.FloorToInt(Mathf.Clamp01(fillLeft) * barFill.rectTransform.sizeDelta.x + 0.01f) / barFill.rectTransform.sizeDelta.x;
            fillLeft -= extraBarFill.fillAmount;
        }
        // Only a rise of more than 12 since the previous value flashes the overlay.
        if (!(_mana.CurrentValue - _mana.PreviousValue <= 12f))
        {
            if (_flashTween)
            {
                _flashTween.Stop();
            }
            _flashTween = Tween<float>.From(0.8f).To(0f).ForTime(0.2f)
                .WithType(TweenType.EaseOut)
                .UnscaledTime();
            _fillMat.TweenColorPropertyAlpha(_flashTween, addedColorProp);
        }
    }

    private void UpdateReadyState()
    {
        if (_mana.CurrentValue >= 500)
        {
            // Effects fire only on the change that crosses 500 upward, not on every change while
            // ready.
            if (_mana.PreviousValue < 500)
            {
                _originColor = barFill.color;
                if (_colorTween)
                {
                    _colorTween.Stop();
                }
                // The bar flashes white and returns to its own color over 0.3 seconds.
                _colorTween = Tween<Color>.From(Color.white).To(_originColor).ForTime(0.3f);
                TweenUtility.TweenColor(barFill, _colorTween);
                // The event fires at most once per becomeReadyTriggerCooldown; since the last time
                // starts at 0, it is also skipped while Time.time is below the cooldown.
                if (_lastTimeBecameReady + becomeReadyTriggerCooldown < Time.time)
                {
                    onBecomeReady.Invoke();
                    _lastTimeBecameReady = Time.time;
                }
                SetReadinessStateDisplay(ready: true);
            }
        }
        else if (_mana.PreviousValue >= 500)
        {
            SetReadinessStateDisplay(ready: false);
        }
    }

    private void SetReadinessStateDisplay(bool ready)
    {
        if (ready)
        {
            manaFullParticles.Play();
        }
        else
        {
            manaFullParticles.Stop();
        }
        foreach (GameObject target in activeWhenReady)
        {
            target.SetActive(ready);
        }
    }
}
