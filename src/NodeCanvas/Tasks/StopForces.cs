/*
 * Clears the character's horizontal and/or vertical forces on execute, and ends right away unless
 * repeat is set.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using Zalvavia.Physics;

namespace NodeCanvas.Tasks
{
	[Category("CharacterControl")]
	public class StopForces : ActionTask<CharacterMovement> 
	{
		public bool stopX = true;
		public bool stopY = true;
		public bool repeat;

		protected override void OnExecute()
		{
			if(stopX){
				agent.StopForcesX();
			}

			if(stopY){
				agent.StopForcesY();
			}

			if(!repeat){
				EndAction();
			}
		}

		protected override string info
		{
			// The label lists the axes being stopped, for example "Stop forces (XY)".
			get { return "Stop forces (" + (stopX ? "X" : "") + (stopY ? "Y" : "") + ")"; }
		}
	}
}
