/*
 * Holds `regen` settings but does nothing when activated or deactivated.
 */
using Combat;
using UnityEngine;

public class ArtifactManaOnSkill : Artifact
{
    [SerializeField] private StatChangeOverTimeSettings regen;


    protected override void OnActivate()
    {
        
    }

    protected override void OnDeactivate()
    {
        
    }
}
