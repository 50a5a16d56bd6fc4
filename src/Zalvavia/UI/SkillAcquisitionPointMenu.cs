/*
 * Interaction menu for SkillAcquisitionPoint, reusing InteractionMenu's event-driven open and
 * close unchanged.
 */
using UnityEngine;

namespace Zalvavia.UI
{
	public class SkillAcquisitionPointMenu : InteractionMenu<SkillAcquisitionPoint>
	{

	}
}
