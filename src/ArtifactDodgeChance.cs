/// <summary>
/// Forwards each `PlayerDodgedEvent` received while subscribed to `onTriggered`, without checking
/// `Equipped` or readiness.
/// </summary>
public class ArtifactDodgeChance : Artifact
{
    protected override void OnActivate()
    {
        EventCenter.AddListener<PlayerDodgedEvent>(OnTriggered);
    }

    protected override void OnDeactivate()
    {
        EventCenter.RemoveListener<PlayerDodgedEvent>(OnTriggered);
    }

    private void OnTriggered(PlayerDodgedEvent e)
    {
        onTriggered.Invoke();
    }
}
