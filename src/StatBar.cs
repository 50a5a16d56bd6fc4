/*
 * Draws a stat as a fill bar with optional "current / max" text. Both are refreshed whenever the
 * observed Stat raises ProportionChanged. Initialize enables the visuals, subscribes and draws
 * once, and Sleep unsubscribes. SetActive switches between the two along with the GameObject.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Combat;

public class StatBar : DebugObject
{
    [SerializeField]
    protected Stat observedStat;

    [SerializeField]
    protected Image barFill;

    [SerializeField]
    protected Image bg;

    [SerializeField]
    private TMP_Text numbers;

    // Cached values
    private int _currentValue;
    private int _maxValue;

    [SerializeField]
    private bool debugOnly;

    protected override void Start()
    {
        // Debug-only bars register with ZalvaviaDebug and are shown or hidden to match DebugMode;
        // other bars initialize only if already active.
        if (debugOnly)
        {
            ZalvaviaDebug.RegisterDebugObject(this);
            if (ZalvaviaDebug.DebugMode)
            {
                if (!gameObject.activeSelf)
                    SetActive(true);
                else
                    Initialize();
            }
            else
            {
                SetActive(false);
            }
        }
        else if (gameObject.activeSelf)
        {
            Initialize();
        }
    }

    protected virtual void Initialize()
    {
        // Without an observed stat, nothing is enabled or subscribed and the images stay as they
        // were.
        if (!observedStat)
        {
            return;
        }

        if (bg)
        {
            bg.enabled = true;
        }

        barFill.enabled = true;

        if (numbers)
        {
            numbers.enabled = true;
        }

        observedStat.ProportionChanged += OnStatChange;
        UpdateData();
        UpdateUI();
    }

    private void Sleep()
    {
        if (observedStat)
        {
            observedStat.ProportionChanged -= OnStatChange;
        }
    }

    protected virtual void OnStatChange(float change)
    {
        UpdateData();
        UpdateUI();
    }

    private void UpdateData()
    {
        _currentValue = observedStat.CurrentValue;
        _maxValue = observedStat.MaxValue;
    }

    private void UpdateUI()
    {
        if (barFill)
        {
            // The cast avoids integer division: 30 of 120 gives 0.25, where int math would give 0.
            // A max of 0 yields infinity or NaN rather than an exception.
            barFill.fillAmount = (float)_currentValue / _maxValue;
        }

        if (numbers)
        {
            numbers.text = string.Format("{0} / {1}", _currentValue, _maxValue);
        }
    }
    
    public override void SetActive(bool active)
    {
        // Returning on a matching state keeps Initialize from subscribing OnStatChange a second
        // time.
        if (gameObject.activeSelf == active)
            return;
        
        gameObject.SetActive(active);
        
        if (active)
            Initialize();
        else
            Sleep();
    }

    private void OnDestroy()
    {
        // Only debug-only bars are registered in Start, so only they unregister.
        if (debugOnly)
            ZalvaviaDebug.UnregisterDebugObject(this);
    }
}
