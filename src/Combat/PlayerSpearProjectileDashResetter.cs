/*
 * Restores the player's dash when called, provided the dash-restore-after-combo skill is unlocked.
 */
using UnityEngine;

namespace Combat
{
	public class PlayerSpearProjectileDashResetter : MonoBehaviour
	{
		public void Do()
		{
			if (SkillTree.IsUnlocked("DashRestoreAfterCombo"))
			{
				LevelManager.Player.Dash.RestoreDash();
			}
		}
	}
}
