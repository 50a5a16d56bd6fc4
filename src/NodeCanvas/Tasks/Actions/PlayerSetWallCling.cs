/*
 * Sets the agent's WallClinging flag while the action runs. On stop it is cleared only when
 * restoreOnEnd is set; otherwise the cling persists after the action.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class PlayerSetWallCling : ActionTask<Fjor>
    {
        public bool restoreOnEnd = true;
        
        protected override void OnExecute()
        {
            agent.WallClinging = true;
        }

        protected override void OnStop()
        {
            if (restoreOnEnd)
            {
                agent.WallClinging = false;
            }
        }
    }
}
