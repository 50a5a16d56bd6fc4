/*
 * While equipped, raises the player's speed as health drops, rebuilding one named speed multiplier
 * on every health change.
 */
using UnityEngine;

public class ArtifactBuffOnLowLife : Artifact
{
    float speedMultiPerMissingHP = 0.016f;
    float extraSpeedAt1HP = 0.048f;
    
    protected override void OnActivate()
    {
        LevelManager.Player.Health.ProportionChanged += OnHPChanged;
    }

    protected override void OnDeactivate()
    {
        LevelManager.Player.Health.ProportionChanged -= OnHPChanged;
        LevelManager.Player.RemoveSpeedMultiplier(nameof(ArtifactBuffOnLowLife));
    }

    void OnHPChanged(float p)
    {
        // Removed first so multipliers never stack, and full health leaves none applied.
        LevelManager.Player.RemoveSpeedMultiplier(nameof(ArtifactBuffOnLowLife));
        
        int hpMissing = LevelManager.Player.Health.MaxValue - LevelManager.Player.Health.CurrentValue;
        if (hpMissing <= 0)
            return;
        
        // With 5 HP missing this is 1 + 5 × 0.016 = 1.08, and at exactly 1 HP another 0.048 is
        // added.
        float speedMultiplier = 1 + hpMissing * speedMultiPerMissingHP;
        if (LevelManager.Player.Health.CurrentValue == 1)
            speedMultiplier += extraSpeedAt1HP;
        
        LevelManager.Player.AddSpeedMultiplier(nameof(ArtifactBuffOnLowLife), speedMultiplier);
    }
}
