/// <summary>
/// Raises the same `IncreaseMaxManaEquippedEvent` on both activation and deactivation. `INCREASE`
/// is not read in this class.
/// </summary>
public class ArtifactIncreaseMaxMana : Artifact
{
    public const int INCREASE = 6;
    
    protected override void OnActivate()
    {
        EventCenter.Invoke<IncreaseMaxManaEquippedEvent>();
    }

    protected override void OnDeactivate()
    {
        EventCenter.Invoke<IncreaseMaxManaEquippedEvent>();
    }
}
