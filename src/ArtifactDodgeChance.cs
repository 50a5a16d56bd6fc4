/// <summary>
/// No listener is registered here, so OnTriggered runs only if something outside this class calls
/// it.
/// </summary>
public class ArtifactDodgeChance : Artifact
{
    private void OnTriggered(PlayerDodgedEvent e)
    {
        onTriggered.Invoke();
    }
}
