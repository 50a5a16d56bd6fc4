/// <summary>
/// While subscribed to the player's perfect-block callback, each perfect block made while equipped
/// restores 1 health and raises `onTriggered`. No cooldown is checked.
/// </summary>
public class ArtifactHealOnBlock : Artifact
{
    protected override void OnActivate()
    {
        LevelManager.Player.onDidPerfectBlock.DynamicCalls += OnTrigger;
    }

    protected override void OnDeactivate()
    {
        LevelManager.Player.onDidPerfectBlock.DynamicCalls -= OnTrigger;
    }

    private void OnTrigger(Combat.Hit hit)
    {
        if (!Equipped)
            return;
        
        LevelManager.Player.Health.Restore(1);
        onTriggered.Invoke();
    }
    
    
}
