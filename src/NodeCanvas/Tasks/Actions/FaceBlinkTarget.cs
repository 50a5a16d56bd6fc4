/*
 * Turns the agent toward Fjor's static VisibleClosestCombatant once and ends in the same frame.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class FaceBlinkTarget : ActionTask<Flippable>
    {
        protected override void OnExecute()
        {
            agent.Face(Fjor.VisibleClosestCombatant);
            EndAction();
        }
    }
}
