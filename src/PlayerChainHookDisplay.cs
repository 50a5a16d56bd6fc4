/*
 * Shows a pointer sprite only while the player has a chain target and the skill is allocated,
 * turning its right axis from the player's center toward the target.
 */
using UnityEngine;

public class PlayerChainHookDisplay : MonoBehaviour
{
    [SerializeField] private Fjor fjor;
    [SerializeField] private Skill skill;
    [SerializeField] private SpriteRenderer ren;

    private void Update()
    {
        if (fjor.ChainTarget && skill.Allocated)
        {
            if (!ren.enabled) ren.enabled = true;
            transform.right = fjor.ChainTarget.transform.position - fjor.Center.position;
        }
        else
        {
            if (ren.enabled) ren.enabled = false;
        }
    }
}
