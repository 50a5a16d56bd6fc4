/*
 * Triggers a screen shake through ScreenUtility from the serialized settings, optionally scaling
 * its intensity by the effect's Multiplier.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ScreenShakeEffect : EffectBase
{
    #region Fields

    private const float maxMultiplier = 3;

    [SerializeField]
    private bool scaleWithForce = true;

    /// <summary>
    /// Keeps values saved under the earlier field name playOnAwake.
    /// </summary>
    [FormerlySerializedAs("playOnAwake")]
    [SerializeField]
    private bool playOnEnable = false;

    [SerializeField]
    private Screenshake settings;

    #endregion

    #region Methods

    private void OnEnable()
    {
        if (playOnEnable) Play();
    }
    protected override void OnPlay()
    {
        Screenshake screenshake = settings;

        // Multiplier is capped at maxMultiplier: 5 gives three times the intensity, 0.5 gives
        // half.
        if (scaleWithForce)
            screenshake.intensityMultiplier *= Mathf.Min(maxMultiplier, Multiplier);

        ScreenUtility.Shake(screenshake);
    }
    protected override void OnStop()
    {
        // Stopping does nothing here, since no shake handle is held.
        return;
    }

    #endregion
}
