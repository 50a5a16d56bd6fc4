/*
 * Each update writes the axis's digital value times multiplier into saveValue, reading 0 while
 * gameplay input is inactive. Without repeat, the action ends after one write.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Zalvavia.Input;

namespace NodeCanvas.Tasks
{
	[Category("Input")]
	public class GetInputValue : ActionTask 
	{
		[RequiredField]
		public VirtualAxis axis;
		public BBParameter<float> multiplier = 1;
		public BBParameter<float> saveValue;

		public bool repeat;

		protected override void OnUpdate()
		{
			Do();
		}

		private void Do(){
			if(axis == null){ 
				EndAction(); 
				return;
			}

			float _rawValue = (GameplayInputHandler.Active ? axis.DigitalValue : 0);

			// An unbound multiplier counts as 1.
			saveValue.value = _rawValue * (multiplier.isNone ? 1 : multiplier.value);

			if(!repeat){
				EndAction();
			}
		}

		protected override string info
		{
			get { return "Get " + (axis ? axis.name : "NULL") + " value"; }
		}
	}
}
