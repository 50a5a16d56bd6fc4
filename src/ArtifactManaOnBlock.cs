/// <summary>
/// Each perfect block made while equipped restores 250 `Rage` and raises `onTriggered`, with no
/// cooldown check.
/// </summary>
public class ArtifactManaOnBlock : Artifact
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
        
        LevelManager.Player.Rage.Restore(250);
        onTriggered.Invoke();
    }
}
