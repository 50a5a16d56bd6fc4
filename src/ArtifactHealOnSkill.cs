/// <summary>
/// Each skill used while equipped restores 1 health. Activation sets max and current health to base
/// max plus collected life orbs minus `HPReduction`. Deactivation sets them back without the
/// reduction. For example, a base of 5 with 2 orbs gives 4 while active and 7 afterwards.
/// </summary>
public class ArtifactHealOnSkill : Artifact
{
    public const int HPReduction = 3;
    
    protected override void OnActivate()
    {
        EventCenter.AddListener<PlayerUsedSkillEvent>(OnTrigger);
        LevelManager.Player.Health.SetMaxAndCurrentValue(Fjor.BASE_MAX_HP + PlayerProfile.Current.lifeOrbsCollected - HPReduction);
    }

    protected override void OnDeactivate()
    {
        EventCenter.RemoveListener<PlayerUsedSkillEvent>(OnTrigger);
        LevelManager.Player.Health.SetMaxAndCurrentValue(Fjor.BASE_MAX_HP + PlayerProfile.Current.lifeOrbsCollected);
    }

    private void OnTrigger(PlayerUsedSkillEvent e)
    {
        if (!Equipped)
            return;
        
        LevelManager.Player.Health.Restore(1);
        onTriggered.Invoke();
    }
}
