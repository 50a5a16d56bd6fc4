/*
 * Reports line of sight from the agent through a LineOfSightRaycaster built once in OnInit during
 * play mode. With targetIsPlayer, the target object and point blackboard values are overwritten
 * with the level's player first. Radius, layers and targets are captured at init, so later
 * blackboard changes do not reach the raycaster.
 */
using Zalvavia;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
	[Category("Physics")]
	public class CheckLineOfSight : ConditionTask<Transform>
	{
		public bool targetIsPlayer;
		[ShowIf(nameof(targetIsPlayer), 0)]
		public BBParameter<GameObject> targetObject;
		[ShowIf(nameof(targetIsPlayer), 0)]
		public BBParameter<Transform> targetPoint;
		[RequiredField]
		public BBParameter<float> maxRadius;
		[RequiredField]
		public BBParameter<LayerMask> detectableLayers;
		[RequiredField]
		public BBParameter<LayerMask> obstacles;
		private LineOfSightRaycaster raycaster;

		protected override string info
		{
			get
			{
				return "Check line of sight to " + (targetIsPlayer ? "Player" : targetObject.name);
			}
		}

		protected override string OnInit()
		{
			if (Application.isPlaying)
			{
				if (targetIsPlayer)
				{
					targetObject.value = LevelManager.Player.gameObject;
					targetPoint.value = LevelManager.Player.Center;
				}
				raycaster = new LineOfSightRaycaster(agent, targetPoint.value, targetObject.value, maxRadius.value, detectableLayers.value, obstacles.value, 16);
			}
			return base.OnInit();
		}

		protected override bool OnCheck()
		{
			// Relies on the raycaster created in OnInit, which exists only in play mode.
			return raycaster.Check();
		}
	}
}
