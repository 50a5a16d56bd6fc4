/*
 * Makes the equipment menu button interactable only when at least one artifact in the current
 * profile is collected, and greys its label otherwise. An empty artifact collection counts as none
 * collected.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvavia.UI
{
    public class EquipmentMenuButtonCondition : MonoBehaviour
    {
        [SerializeField]
        private MenuButton equipmentMenuButton;

        public void Apply()
        {
            var profile = PlayerProfile.Current.artifacts;

            var anyCollected = profile.Any(x => x.Value.Collected);

            equipmentMenuButton.interactable = anyCollected;
            
            var txt = equipmentMenuButton.transform.GetChild(0).GetComponent<Text>();
            if (txt)
            {
                txt.color = anyCollected ? Color.white : Color.gray;
            }
        }
    }
}
