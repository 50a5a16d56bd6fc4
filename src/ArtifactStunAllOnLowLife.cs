/*
 * Any hit received, or a skill whose name contains "Apotheosis", calls `Activate`. `Activate`
 * proceeds only when ready and at exactly 1 health. It then grants the player a grace period of 3
 * and stuns every enemy from `EnemiesOnScreenDetector` with 3. Finally it plays the overlay and
 * starts the cooldown.
 */
using Combat;
using UnityEngine;

public class ArtifactStunAllOnLowLife : Artifact
{ 
    [SerializeField] private ScreenOverlayEffect screenOverlay;
    
    protected override void OnActivate()
    {
        LevelManager.Player.onHitReceived.DynamicCalls += OnTrigger;
        EventCenter.AddListener<PlayerUsedSkillEvent>(OnUsedSkill);
    }

    protected override void OnDeactivate()
    {
        LevelManager.Player.onHitReceived.DynamicCalls -= OnTrigger;
        EventCenter.RemoveListener<PlayerUsedSkillEvent>(OnUsedSkill);
    }

    private void OnUsedSkill(PlayerUsedSkillEvent e)
    {
        if (e.skill.name.Contains("Apotheosis"))
            Activate();
    }

    private void Activate()
    {
        if (!IsReady)
            return;
        
        // The comparison is exact, so health of 2, or of 0, does not trigger.
        if (LevelManager.Player.Health.CurrentValue != 1)
            return;

        LevelManager.Player.StartGracePeriod(3);
        var enemies = EnemiesOnScreenDetector.GetAll();
        
        foreach (var enemy in enemies)
        {
            enemy.Stun(3);
        }

        screenOverlay.Play();
        
        StartCooldown();
        onTriggered.Invoke();
    }
    
    private void OnTrigger(Hit a)
    {
        Activate();
    }
}
