/*
 * Defines Hint, an asset describing an on-screen prompt, and HintPresenter, the singleton that
 * routes hints to a single HintView. A hint holds up to two input axes with direction and hold
 * flags, two texts, an icon, a display time and sound/VFX switches. Hints reach the view through
 * HintPresenter, either from the asset's own Show/Hide or from shortcuts for fixed hints. For
 * collected items, the presenter rewrites one shared collect hint from ItemDatabase, adds counters
 * or a header by reward kind, and shows it.
 */
using System;
using Zalvavia;
using Combat;
using Zalvavia.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "NewHint", menuName = "Hint")]
public class Hint : ScriptableObject
{
    [SerializeField]
    private VirtualAxis axis1;

    [SerializeField]
    private bool axis1Positive = true;

    [SerializeField]
    private bool axis1Hold;

    [SerializeField]
    private VirtualAxis axis2;
    
    [SerializeField]
    private bool axis2Positive = true;

    [SerializeField]
    private bool axis2Hold;

    [ReadOnly]
    public string text1override;

    [SerializeField]
    private LocalizedString localizedString1;

    [ReadOnly]
    public string text2override;
    
    [SerializeField]
    private LocalizedString localizedString2;

    [SerializeField]
    private Sprite itemIcon;
    
    [SerializeField]
    private float showTime = 2;
    
    [SerializeField]
    private bool playSound;
    
    [SerializeField]
    private bool playVFX;

    /// <summary>
    /// A private constructor means other classes cannot create a Hint with new.
    /// </summary>
    private Hint()
    {
    }

    public string Text
    {
        get
        {
            try
            {
                // A non-empty override wins over the localized string. A null localized string, or
                // an ArgumentException raised while localizing, gives "", and HintView then hides
                // that line.
                return string.IsNullOrEmpty(text1override) ? localizedString1?.GetLocalizedString() ?? "" : text1override;
            }
            catch (ArgumentException)
            {
                return "";
            }
        }
    }

    public string Text2
    {
        get
        {
            try
            {
                return string.IsNullOrEmpty(text2override) ? localizedString2?.GetLocalizedString() ?? "" : text2override;
            }
            catch (ArgumentException)
            {
                return "";
            }
        }
    }

    public Sprite ItemIcon
    {
        get => itemIcon;
        set => itemIcon = value;
    }
    
    public VirtualAxis Axis1 => axis1;
    public VirtualAxis Axis2 => axis2;
    
    public float ShowTime => showTime;
    public bool Axis1Positive => axis1Positive;
    public bool Axis2Positive => axis2Positive;
    public bool Axis1Hold => axis1Hold;
    public bool Axis2Hold => axis2Hold;
    
    public bool PlaySound => playSound;
    public bool PlayVFX => playVFX;

    public void Show()
    {
        // Guarded by Application.isPlaying, so a call outside play mode does nothing.
        if (Application.isPlaying)
        {
            HintPresenter.ShowHint(this);
        }
    }

    public void Hide()
    {
        if (Application.isPlaying)
        {
            HintPresenter.HideHint(this);
        }
    }
}

public class HintPresenter : Singleton<HintPresenter>
{
    [SerializeField]
    private LocalizedString newSkillString;
    [SerializeField]
    private LocalizedString newRuneString;

    [SerializeField]
    private HintView hintView;

    [SerializeField]
    private Hint interactHint;

    [SerializeField]
    private Hint collectHint;

    [SerializeField]
    private Hint mapUnavailabelHint;
    
    [SerializeField]
    private Hint noWeaponHint;

    private static HintView View => Instance.hintView;

    public static void ShowMapNotAvailableHint() => View.Show(Instance.mapUnavailabelHint);

    public static void ShowNoWeaponHint() => View.Show(Instance.noWeaponHint);

    public static void ShowHint(Hint h) => View.Show(h);

    public static void HideHint() => View.HideNow();

    /// <summary>
    /// Only closes the view when h is the hint currently shown, so hiding an older hint cannot
    /// remove a newer one.
    /// </summary>
    public static void HideHint(Hint h)
    {
        if (View.CurrentHint == h)
        {
            View.HideNow();
        }
    }

    public static void ShowItemCollected(RewardKind kind) => Instance.ShowItemCollectedInternal(kind);
    public static void ShowItemCollected(RewardKind kind, string id) => Instance.ShowItemCollectedInternal(kind, id);
    
    private void ShowItemCollectedInternal(RewardKind kind, string id = null)
    {
        // The same ItemDatabase lookup is repeated for each field below. A null result ends the
        // method before the shared collectHint is touched.
        if (ItemDatabase.GetItemData(kind, id) == null)
        {
            return;
        }

        collectHint.ItemIcon = ItemDatabase.GetItemData(kind, id).Icon;
        collectHint.text2override = ItemDatabase.GetItemData(kind, id).DisplayName;
        // collectHint is one shared asset, so each call overwrites the icon, title and header left
        // by the previous item. The header starts cleared.
        collectHint.text1override = string.Empty;

        switch (kind)
        {
            case RewardKind.MaxHP:
                // Shows the position within a set of three. 4 shards give 4 % 3 = 1, shown as " 1
                // / 3". 6 give 0, which becomes 3, so a completed set reads " 3 / 3".
                int lifeShards = PlayerProfile.Current.lifeShardsCollected % 3;
                if (lifeShards == 0)
                {
                    lifeShards = 3;
                }
                collectHint.text2override += string.Format(" {0} / 3", lifeShards);
                // C# allows no fall-through between non-empty cases, so each branch jumps to the
                // Misc case, which shows the hint.
                goto case RewardKind.Misc;
            case RewardKind.MaxMana:
                // Same scheme for sets of two: 5 shards give " 1 / 2", and 4 give " 2 / 2".
                int manaShards = PlayerProfile.Current.manaShardsCollected % 2;
                if (manaShards == 0)
                {
                    manaShards = 2;
                }
                collectHint.text2override += string.Format(" {0} / 2", manaShards);
                goto case RewardKind.Misc;
            case RewardKind.Rune:
                collectHint.text1override = newRuneString.GetLocalizedString();
                goto case RewardKind.Misc;
            case RewardKind.Skill:
                // Skill ids containing this substring skip the new-skill header and keep an empty
                // one.
                if (id.Contains("esonator"))
                {
                    goto case RewardKind.Misc;
                }
                collectHint.text1override = newSkillString.GetLocalizedString();
                goto case RewardKind.Misc;
            case RewardKind.Money:
            case RewardKind.RuneSlot:
            case RewardKind.Misc:
            case RewardKind.SkillPoint:
                ShowHint(collectHint);
                break;
            default:
                // Any other kind throws after collectHint's icon and texts have already been
                // rewritten.
                throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
        }
    }
}
