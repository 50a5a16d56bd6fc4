/*
 * An Artifact subtype with no members of its own.
 */
using Combat;
using UnityEngine;

public class ArtifactBackstab : Artifact
{
    
}
