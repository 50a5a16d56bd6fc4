using UnityEngine;
using UnityEngine.EventSystems;

namespace Zalvavia.UI
{
    
    
    /// <summary>
    /// A uitility class for event system intereactions
    /// </summary>
    static class EventSystemUtility
    {
        private static GameObject lastSelected;

        /// <summary>
        /// Checks if an event system's current game object is null,
        /// and then sets the current object to last selected
        /// </summary>
        public static void PreventDeselection()
        {
            if(EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject != lastSelected)
            {
                lastSelected = EventSystem.current.currentSelectedGameObject;
            }
            else if(lastSelected != null && EventSystem.current.currentSelectedGameObject == null)
            {
                EventSystem.current.SetSelectedGameObject(lastSelected);
            }
        }
    }
}
