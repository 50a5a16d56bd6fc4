using Combat;
using UnityEngine;

/// <summary>
/// Lets an object that is not a combatant take hits: every hit it receives while enabled is passed
/// on to <see cref="onHit"/> and counts as a success.
/// </summary>
public class HitResponder : MonoBehaviour, IHittable
{
    [SerializeField] private Faction faction = Faction.Neutral;
    [SerializeField] private Transform center;
    [SerializeField] private HitEvent onHit = new HitEvent();

    public Faction Faction => faction;
    public bool CountAsCharacter => false;
    public Transform Center => center ? center : transform;
    public GameObject GameObject => gameObject;
    public int FacingDirection => transform.lossyScale.x < 0 ? -1 : 1;

    public HitResult ReceiveHit(Hit hit)
    {
        if (!isActiveAndEnabled) return HitResult.Ignored;
        onHit.Invoke(hit);
        return HitResult.Success;
    }
}
