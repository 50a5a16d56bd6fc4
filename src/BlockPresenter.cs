/*
 * Moves the block effect from the hit target toward the attack's source, at most 15 units away,
 * then plays it.
 */
using UnityEngine;

public class BlockPresenter : MonoBehaviour
{
    [SerializeField] private EffectBase effect;

    public void PresentBlock(Combat.Hit hit)
    {
        transform.position = (Vector2)hit.Target.Center.position + Vector2.ClampMagnitude(hit.SourceCenter.position - hit.Target.Center.position, 15);
        effect.Play();
    }
}
