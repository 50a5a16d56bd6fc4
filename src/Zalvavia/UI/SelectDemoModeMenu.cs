/*
 * Menu whose Open never calls base.Open; instead it immediately loads the game at the last
 * checkpoint.
 */
using NodeCanvas.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Zalvavia.Input;
using UnityEngine.Localization;

namespace Zalvavia.UI
{
	public class SelectDemoModeMenu : UIMenu
	{
		[SerializeField] private TMP_Text infoField;
		[SerializeField] private LocalizedString combatStr;
		[SerializeField] private LocalizedString storyStr;
		private int _baseProfileID = 0;

		public override void Open()
		{
			LoadGameAtLastCheckpoint();
		}
	}
}
