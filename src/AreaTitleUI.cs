/*
 * Shows the localized name of a map region as a fading title when a region differs from the last
 * one requested. Region ids map to display names through the serialized regions array, which is
 * searched in order, and the first matching id wins. ShowSpecified gates each request on gameplay
 * input, on the static last-region id and on the lookup. It then records the region as visited,
 * and ShowInternal fades the text in. The fade-in callback schedules the fade-out. The static
 * Shown flag reports whether a title is considered up.
 */
using System;
using Zalvavia;
using Zalvavia.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

public class AreaTitleUI : Singleton<AreaTitleUI>
{
    /// <summary>
    /// Static, so callers can poll it without the instance. Awake and OnDisable reset it to false.
    /// </summary>
    public static bool Shown
    {
        get;
        set;
    }
    [Serializable]
    public class Region
    {
        public string id;
        public LocalizedString displayName;
    }

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private TMP_Text textField;

    [SerializeField]
    private Region[] regions;

    private const float fadeInDuration = 0.45f;
    private const float fadeOutDuration = 0.8f;
    private const float showDuration = 1.4f;

    private Tween<float> _alphaTween;
    private Tween<Vector2> _moveTween;
    
    private float _showDuration;

    private Vector2 _startPos;
    private bool _startPosInitialized;

    /// <summary>
    /// Static, so it outlives this component. It is what turns a repeat request for the same region
    /// into a no-op.
    /// </summary>
    private static string _lastRegionID;

    private void Awake() => Shown = false;
    private void OnDisable() => Shown = false;

    /// <summary>
    /// Resolves the scene's region id through LevelManager, then runs the same linear search as
    /// GetRegionDisplayName. It returns null for an empty region id or when no entry matches.
    /// </summary>
    public static string GetRegionDisplayNameOfScene(string sceneID)
    {
        string regionID = LevelManager.GetRegionID(sceneID);
        if (string.IsNullOrEmpty(regionID))
        {
            return null;
        }

        foreach (var region in Instance.regions)
        {
            if (region.id == regionID)
            {
                return region.displayName.GetLocalizedString();
            }
        }

        return null;
    }

    public static string GetRegionDisplayName(string regionID)
    {
        if (string.IsNullOrEmpty(regionID))
        {
            return null;
        }

        foreach (var region in Instance.regions)
        {
            if (region.id == regionID)
            {
                return region.displayName.GetLocalizedString();
            }
        }

        return null;
    }

    public static void Show() => ShowSpecified(LevelManager.ActiveRegionID);

    public static bool IsSameArea => _lastRegionID == LevelManager.ActiveRegionID;
    public static void ShowSpecified(string regionID)
    {
        // An empty id or inactive gameplay input still updates _lastRegionID. For example, a
        // request for "b" while input is off records "b", so a later ShowSpecified("b") with input
        // on is skipped as the same area.
        if (string.IsNullOrEmpty(regionID) || !GameplayInputHandler.Active)
        {
            _lastRegionID = regionID;
            Shown = false;
            return;
        }
        
        if (_lastRegionID == regionID)
        {
            Shown = false;
            return;
        }
        
        // An id with no entry, or with an empty localized name, logs an error and leaves
        // _lastRegionID unchanged, so the same id is tried again next time.
        string correspondingRegionName = GetRegionDisplayName(regionID);
        if (string.IsNullOrEmpty(correspondingRegionName))
        {
            Debug.LogError("Region not found: " + regionID);
            Shown = false;
            return;
        }
        
        // The region is marked visited only on a successful show, just before the title animation
        // starts.
        PlayerProfile.Current.visitedRegions.Add(regionID);
        Instance.ShowInternal(correspondingRegionName);
        
        _lastRegionID = regionID;
    }

    private void ShowInternal(string text)
    {
        if (_alphaTween)
        {
            _alphaTween.Stop();
        }

        if (_moveTween)
        {
            _moveTween.Stop();
        }

        textField.text = text;

        if (!_startPosInitialized)
        {
            _startPosInitialized = true;
            _startPos = textField.rectTransform.localPosition;
            textField.rectTransform.localPosition = _startPos;
        }
        else
        {
            textField.rectTransform.localPosition = _startPos;
        }

        _showDuration = showDuration;
        // The fade-in starts from the current alpha with In(0.01f) and lasts fadeInDuration (0.45
        // s). HideAfterShown runs as its callback.
        _alphaTween = Tween.From(canvasGroup.alpha).In(0.01f).To(1).ForTime(fadeInDuration).Callback(HideAfterShown).UnscaledTime();
        
        TweenUtility.TweenAlpha(canvasGroup, _alphaTween);

        // Set after the fade-in starts. Among the animation methods, only HideAfterShown and
        // HideNowInternal clear it.
        Shown = true;
    }

    private void HideAfterShown()
    {
        if (_alphaTween)
        {
            _alphaTween.Stop();
        }

        // The constant 1.4 s is passed to In, and the fade-out lasts 0.8 s with ease-out. Shown is
        // cleared as soon as this tween is created, not when alpha reaches zero.
        _alphaTween = Tween.From(1f).To(0).In(_showDuration).ForTime(fadeOutDuration).UnscaledTime().WithType(TweenType.EaseOut);
        TweenUtility.TweenAlpha(canvasGroup, _alphaTween);
        
        Shown = false;
    }

    public static void HideNow() => Instance.HideNowInternal();
    
    private void HideNowInternal()
    {
        if (canvasGroup.alpha <= 0)
        {
            return;
        }
        // The interrupted tween's progress is carried onto the new 0.8-second fade, so its
        // timeline does not start over.
        var alphaProgress = _alphaTween ? _alphaTween.progress : 0f;
        if (_alphaTween)
        {
            _alphaTween.Stop();
        }
        
        _alphaTween = Tween.From(canvasGroup.alpha).To(0).ForTime(fadeOutDuration).UnscaledTime();
        _alphaTween.progress = alphaProgress;
        
        TweenUtility.TweenAlpha(canvasGroup, _alphaTween);
        
        Shown = false;
    }
}
