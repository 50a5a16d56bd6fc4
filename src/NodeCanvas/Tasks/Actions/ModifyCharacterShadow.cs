/*
 * Adds an offset and a size change to a shadow SpriteRenderer and does not end itself. The changes
 * are additive, so runs without restoreOnStop accumulate: a sizeChange of (2,0) run three times
 * widens by 6. With restoreOnStop, the absolute values cached in OnExecute are written back on
 * stop.
 */
using NodeCanvas.Framework;
using Zalvavia.Physics;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
	public class ModifyCharacterShadow : ActionTask<SpriteRenderer>
	{
		public Vector2 posOffset;
		public Vector2 sizeChange;
		public bool restoreOnStop;
		
		private Vector2 prevSize;
		private Vector2 prevPos;

		protected override void OnExecute()
		{
			if (restoreOnStop)
			{
				prevSize = agent.size;
				prevPos = agent.transform.localPosition;
			}
			agent.size += sizeChange;
			agent.transform.localPosition += (Vector3) posOffset;
		}

		protected override void OnStop()
		{
			if (restoreOnStop)
			{
				agent.size = prevSize;
				agent.transform.localPosition = prevPos;
			}
		}

		protected override string info => "Modify Character Shadow";
	}
}
