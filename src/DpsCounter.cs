/*
 * Shows a rolling damage-per-second for one target. Each hit is queued with its time and added to
 * a running sum. A coroutine started on enable runs about every 0.33 s, drops hits older than 2.5
 * s and recomputes, so the value decays after damage stops. DPS is the sum divided by the age of
 * the oldest hit, clamped to 0.5–2.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using Combat;
using TMPro;
using UnityEngine;

public class DpsCounter : MonoBehaviour {
    [SerializeField] TMP_Text textField;
    [SerializeField] Combatant target;
    
    private readonly Queue<(float timestamp, float amount)> _damageEvents = new();

    private float _displayedDps;
    private int _roundedDisplayedDps;
    private float _damageSum;
    
    private const float MaxWindow = 2.5f;
    private const float MinWindow = 0.5f;



    /// <summary>
    /// Mathf.Lerp clamps t, so at any frame time of 0.01 s or more the displayed value jumps
    /// straight to the new DPS.
    /// </summary>
    private const float _dpsSmoothing = 100.0f; // Higher = faster transitions

    void OnEnable() {
        target.onDamageReceivedAmount += OnDamaged;
        UpdateUI();
        StartCoroutine(Cor());
    }

    void OnDisable() {
       target.onDamageReceivedAmount -= OnDamaged;
    }

    IEnumerator Cor() {
        while (true) {
            float time = Time.time - MaxWindow;
            // The subtraction keeps _damageSum equal to the total of the hits still in the queue.
            while (_damageEvents.Count > 0 && _damageEvents.Peek().timestamp < time)
                _damageSum -= _damageEvents.Dequeue().amount;

            RecalculateDps();
            yield return new WaitForSeconds(0.33f);
        }
    }

    private void OnDamaged(int d) {
        _damageEvents.Enqueue((Time.time, d));
        _damageSum += d;
        RecalculateDps();
    }

    private void RecalculateDps() {
        // Calculate DPS
        float dps = 0;
        if (_damageEvents.Count > 0) {
            float timestamp = _damageEvents.Peek().timestamp;
            // The 0.5 s floor stops one fresh hit from giving a huge value. A hit of 50 right now
            // gives 50 / 0.5 = 100.
            float duration = Mathf.Clamp(Time.time - timestamp, MinWindow, MaxWindow);
            dps = _damageSum / duration;
        }

        // Round, lerp, and verbose (only when necessary!)
        _displayedDps = Mathf.Lerp(_displayedDps, dps, Time.deltaTime * _dpsSmoothing);
        _roundedDisplayedDps = Mathf.RoundToInt(_displayedDps);
        UpdateUI();
    }

    private void UpdateUI() => textField.text = "DPS: " + _roundedDisplayedDps;
}
