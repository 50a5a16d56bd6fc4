/*
 * Restores one health at once, then one more after a delay, or two more at later delays when
 * ArtifactStunOnce is active.
 */
using UnityEngine;

public class PlayerHeal : Skill
{
    public void Use()
    {
        SendUsedEvent();
        LevelManager.Player.Health.Restore(1);

        if(ArtifactInventory.IsActive<ArtifactStunOnce>())
        {
            LevelManager.Player.Health.RestoreDelayed(1, .825f);
            LevelManager.Player.Health.RestoreDelayed(1, 1.85f);
        }
        else
        {
            LevelManager.Player.Health.RestoreDelayed(1, .65f);
        }
    }
}
