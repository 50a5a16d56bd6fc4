/*
 * Starts a gamepad vibration from its settings when played; stopping does nothing, so the
 * vibration runs its full duration.
 */
using UnityEngine;

public class GamepadVibrationEffect : EffectBase
{
    [SerializeField] private GamepadVibrationSettings settings;

    private void Do()
    {
        GamepadVibration.VibrateFor(settings);
    }
    
    protected override void OnPlay()
    {
        Do();
    }

    protected override void OnStop()
    {
    }
}
