/*
 * Locks flipping on the agent while the action runs, and unlocks it on stop by calling FlipUnlock
 * with 0.05.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class FlipLock : ActionTask<Flippable>
    {
        protected override void OnExecute()
        {
            agent.FlipLock();
        }

        protected override void OnStop()
        {
            agent.FlipUnlock(0.05f);
        }
    }
}
