/*
 * Changes the agent's box collider bounds through SetBoxBounds. With restoreOnStop, the previous
 * offset and size are cached and put back on stop. When finishTaskOnExecute is set, the task ends
 * at once, the restore path is skipped and the new bounds persist.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Zalvavia.Physics;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
	[Category("Physics")]
	public class ModifyCharacterBox : ActionTask<CharacterMovement>
	{
		public BBParameter<Vector2> offset;
		public BBParameter<Vector2> size;
		public bool finishTaskOnExecute;
		/// <summary>
		/// The ShowIf hides restoreOnStop once finishTaskOnExecute is set, matching the guard in
		/// OnStop.
		/// </summary>
		[ShowIf(nameof(finishTaskOnExecute), 0)]
		public bool restoreOnStop;

		private Vector2 prevSize;
		private Vector2 prevOffset;

		protected override void OnExecute()
		{
			if (restoreOnStop)
			{
				prevSize = agent.BoxCol.size;
				prevOffset = agent.BoxCol.offset;
			}

			agent.SetBoxBounds(offset.value, size.value);
			if (finishTaskOnExecute)
			{
				EndAction();
			}
		}

		protected override void OnStop()
		{
			if (restoreOnStop && !finishTaskOnExecute)
			{
				agent.SetBoxBounds(prevOffset, prevSize);
			}
		}

		protected override string info => "Modify Character BoxCollider";
	}
}
