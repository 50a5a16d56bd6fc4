/*
 * Triggers a quick parry when the guardian is hit from the side it faces, isn't stunned and is
 * idle or waiting, then applies the hit normally.
 */
using UnityEngine;

namespace Combat
{
    public class CatacombGuardian : Combatant
    {
        public override HitResult ReceiveHit(Hit hit)
        {
            var state = FSMOwner.graph.currentStateTag;
            if (!Stunned)
            {
                if (Flippable.IsFacingTransform(hit.SourceCenter)) // parry
                {
                    // In any other state tag the hit only goes to the base handling.
                    if (state == "Idle" || state == "Delay")
                    {
                        AnticipateParryQuick();
                    }
                }
            }
            return base.ReceiveHit(hit);
        }
    }
}
