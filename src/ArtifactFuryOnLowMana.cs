/// <summary>
/// An artifact type with no members beyond those of `Artifact`.
/// </summary>
public class ArtifactFuryOnLowMana : Artifact
{
    
}
