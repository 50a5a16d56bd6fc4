/*
 * Instant action that turns gravity back on for a CharacterMovement and finishes in the same
 * frame.
 */
using Zalvavia.Physics;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    [Description("Restore a character's gravity")]
    public class CharacterRestoreGravity : ActionTask<CharacterMovement>
    {
        protected override void OnExecute()
        {
            agent.AffectedByGravity = true;
            EndAction();
        }
    }
}
