/*
 * Calls Fjor.Catchup with a start distance and a maximum distance, then ends in the same frame.
 * When ignoreY is set, NoYCatchup is raised before the call and lowered again in OnStop.
 */
using Zalvavia.Physics;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("CharacterControl")]
    public class PlayerCatchupMelee : ActionTask<Fjor>
    {
        public bool ignoreY = false;
        public float startDistance = 20;
        public float maxDistance = 65;
        
        protected override void OnExecute()
        {
            if (ignoreY)
            {
                agent.NoYCatchup = true;
            }
            
            agent.Catchup(startDistance, maxDistance);
            EndAction();
        }

        protected override void OnStop()
        {
            if (ignoreY)
            {
                agent.NoYCatchup = false;
            }
        }
    }
}
