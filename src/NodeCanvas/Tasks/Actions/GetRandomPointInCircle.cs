/*
 * Writes a random point inside a circle around center to saveResult. With repeat, OnUpdate rerolls
 * the point every frame and the task never ends itself; without it, it picks once and ends.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
	[Category("✫ Utility")]
	public class GetRandomPointInCircle : ActionTask
	{
		[RequiredField]
		public BBParameter<Transform> center;
		public float radius = 50;
		[RequiredField, BlackboardOnly]
		public BBParameter<Vector2> saveResult;
		public bool repeat;

		protected override string info => $"Get random point in circle";

		protected override void OnExecute()
		{
			Do();
			ZalvaviaDebug.DrawX(center.value.position, radius, Color.yellow, 0.5f);
			
			if(!repeat) EndAction();
		}

		protected override void OnUpdate()
		{
			Do();
		}

		private void Do()
		{
			// insideUnitCircle is scaled by radius; with radius 50, the point lies within 50 units
			// of center.
			saveResult.value = (Vector2)center.value.position + Random.insideUnitCircle * radius;
		}
	}
}
