/// <summary>
/// Exposes a static `Multiplier` of 0.6 while active and 1 otherwise, set by activation and
/// deactivation.
/// </summary>
public class ArtifactReduceRuneCD : Artifact
{
    public static bool Active { get; private set; }
    public static float Multiplier => Active ? 0.6f : 1f;

    protected override void OnActivate()
    {
        Active = true;
    }

    protected override void OnDeactivate()
    {
        Active = false;
    }

}
