/*
 * Rumbles player one's XInput gamepad over time. VibrateFor starts a coroutine on the singleton,
 * which each frame samples intensityCurve at the elapsed fraction, scales it per motor and finally
 * switches both motors off.
 */
using System.Collections;
using XInputDotNetPure;
using UnityEngine;

public class GamepadVibration : Singleton<GamepadVibration>
{
    public static void VibrateFor(GamepadVibrationSettings settings)
    {
        Instance.StartCoroutine(Vibrate(settings));
    }

    private static IEnumerator Vibrate(GamepadVibrationSettings settings)
    {
        var currentTime = 0f;

        while (currentTime < settings.duration)
        {
            // For example, a duration of 0.5 s at 0.25 s elapsed samples the curve at 0.5. A zero
            // duration skips the loop and only stops the motors.
            var percentage = currentTime / settings.duration;
            var intensity = settings.intensityCurve.Evaluate(percentage);
            GamePad.SetVibration(PlayerIndex.One, intensity * settings.intensityMultiplierLeft, intensity * settings.intensityMultiplierRight);
            currentTime += Time.deltaTime;

            yield return null;
        }

        GamePad.SetVibration(PlayerIndex.One, 0, 0);
    }
}
