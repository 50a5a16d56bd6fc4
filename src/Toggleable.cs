/*
 * A switch that raises onTurnOn or onTurnOff only when its state actually changes, and turns
 * itself on at each enable when defaultActive is set.
 */
using UltEvents;
using UnityEngine;

public class Toggleable : ToggleableBase {
    [SerializeField] private bool defaultActive;

    public UltEvent onTurnOn;
    public UltEvent onTurnOff;

    /// <summary>
    /// Disabling does not turn it off, so re-enabling an already active switch raises no event.
    /// </summary>
    void OnEnable() {
        if(defaultActive)
            TurnOn();
    }

    public override void TurnOn() {
        if (_active)
            return;
        _active = true;
        onTurnOn.Invoke();
    }
    public override void TurnOff() {
        if (!_active)
            return;
        _active = false;
        onTurnOff.Invoke();
    }
}
