/*
 * Base for on/off switches. It holds the shared _active flag, which subclasses must keep current
 * in TurnOn and TurnOff, and Toggle picks one of the two from that flag.
 */
using UnityEngine;

public abstract class ToggleableBase : MonoBehaviour {
    protected bool _active;
    public abstract void TurnOn();
    public abstract void TurnOff();

    public bool Active => _active;

    public void Toggle() {
        if (_active)
            TurnOff();
        else
            TurnOn();
    }
}
