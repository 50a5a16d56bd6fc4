/*
 * An Artifact subtype with no members of its own.
 */
using Combat;

public class ArtifactDamageVsLowLife : Artifact
{
    
}
