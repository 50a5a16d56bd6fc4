/*
 * Moves the Fjor agent horizontally by five times the modifier axis's analog value, once, then
 * ends; for example, 0.4 moves it 2 units.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using Zalvavia.Physics;
using Zalvavia.Input;

namespace NodeCanvas.Tasks
{
	[Category("CharacterControl")]
	public class PlayerDirInputPush : ActionTask<Fjor> 
	{
		public BBParameter<VirtualAxis> modifier;

		protected override string info
		{
			get { return "Dir input push"; }
		}

		protected override void OnExecute()
		{
			Do();
			
			EndAction();
		}

		private void Do(){
			agent.MovePos(new Vector2(modifier.value.AnalogValue * 5f, 0));
		}
	}
}
