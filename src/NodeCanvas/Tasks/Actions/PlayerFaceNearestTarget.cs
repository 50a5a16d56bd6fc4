/*
 * While anything hittable is nearby, turns the player's Flippable toward the closest visible
 * combatant. If there is no such combatant, it falls back to the closest hittable's center. It
 * acts on LevelManager.Player, not on the task's agent.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class PlayerFaceNearestTarget : ActionTask<Flippable>
    {
        public bool repeat;
        
        protected override void OnExecute()
        {
            Do();
        }

        protected override void OnUpdate()
        {
            Do();
        }

        void Do()
        {
            if (Fjor.anyHittableNearby)
            {
                // The closest visible combatant is tried first; its absence selects the hittable
                // position.
                LevelManager.Player.Flippable.Face(Fjor.VisibleClosestCombatant
                    ? Fjor.VisibleClosestCombatant.Position
                    : (Vector2) Fjor.VisibleClosestHittable.Center.position);
            }

            if (!repeat)
            {
                EndAction();
            }
        }
    }
}
