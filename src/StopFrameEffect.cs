/*
 * Freezes the game for a few ticks through TimeManager, either for a fixed count or for a count
 * scaled by hit damage.
 */
using Combat;
using UnityEngine;

public class StopFrameEffect : GenericEffect
{
    [SerializeField] private bool overrideTicks;
    [SerializeField] private int ticksOverrideCount = 1;
    private const int ticks = 1;
    
    protected override void OnStop()
    {
        //do nothing
    }

    protected override void OnPlay()
    {
        PlayOnce();
    }

    public void PlayScaled(Hit hit)
    {
        // Damage is clamped to 4–20 and divided by 4, so 12 damage freezes 3 ticks and anything
        // over 20 freezes 5; a hit that tests false gives 1.
        float time = hit? Mathf.Clamp(hit.damage, 4, 20) / 4f : 1;
        TimeManager.FreezeTicks(overrideTicks ? ticksOverrideCount : time);
    }
    
    public void PlayOnce()
    {
        TimeManager.FreezeTicks(overrideTicks ? ticksOverrideCount : ticks);
    }
}
