/*
 * When ignoreCollisionWhileActive is set, makes the agent's collision ignore characters while the
 * action runs and sets IgnoreCharacters back to false in OnStop.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using Zalvavia.Physics;

namespace NodeCanvas.Tasks
{
	[Category("CharacterControl")]
	public class ModifyCharacterCollision : ActionTask<CharacterMovement> 
	{
		public bool ignoreCollisionWhileActive;

		protected override void OnExecute()
		{
			if(ignoreCollisionWhileActive){
				agent.Collision.IgnoreCharacters = true;
			}
		}

		protected override void OnStop()
		{
			if(ignoreCollisionWhileActive){
				agent.Collision.IgnoreCharacters = false;
			}
		}
	}
}
