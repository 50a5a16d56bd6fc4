/*
 * Interaction menu for item submission: Open shows each item's object only when
 * ItemSubmitInteractable.Current reports that item available, and uses a marker indicator and the
 * submit button only when both are. Submitting broadcasts ItemSubmittedEvent and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalvavia.Input;

namespace Zalvavia.UI
{
	public class SubmitItemMenu : InteractionMenu<ItemSubmitInteractable>
	{
		[SerializeField] private GameObject conditionalObjectA;
		[SerializeField] private GameObject conditionalObjectB;
		[SerializeField] private MenuButton button;

		public override void Open()
		{
			bool hasBothItems = ItemSubmitInteractable.Current.ItemAAvailable && ItemSubmitInteractable.Current.ItemBAvailable;

			conditionalObjectA.SetActive(ItemSubmitInteractable.Current.ItemAAvailable);
			conditionalObjectB.SetActive(ItemSubmitInteractable.Current.ItemBAvailable);
			selectionType = hasBothItems ? SelectionUI.IndicatorType.Marker : SelectionUI.IndicatorType.None;

			base.Open();

			// rebuild layout
			LayoutRebuilder.ForceRebuildLayoutImmediate(conditionalObjectA.GetComponent<RectTransform>());
			LayoutRebuilder.ForceRebuildLayoutImmediate(conditionalObjectB.GetComponent<RectTransform>());

			// With only one item available the button stays hidden and nothing is selected, so the
			// menu cannot be submitted through it.
			button.gameObject.SetActive(hasBothItems);
			if (hasBothItems)
			{
				button.Select();
			}
		}

		protected override void OnButtonSubmit(MenuButton target)
		{
			EventCenter.Invoke(new ItemSubmittedEvent());
			Close();
		}
	}
}
