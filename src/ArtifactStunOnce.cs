/*
 * Holds a serialized `extraHit` but defines no behavior of its own.
 */
using Combat;
using UnityEngine;

public class ArtifactStunOnce : Artifact
{
    [SerializeField] private Hit extraHit;
}
