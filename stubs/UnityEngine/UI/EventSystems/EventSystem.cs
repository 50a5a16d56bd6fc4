// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): keeps the selected object, sends select and
// deselect when it changes, and moves the selection, submits and cancels on the navigation input.
//
// Unity's input module reads the keys and feeds the event system; here the host (or the input stand-in)
// calls these public methods once per frame for the keys a player pressed:
//   Navigate(MoveDirection dir): sends IMoveHandler.OnMove to the selected object; a Selectable there finds
//       the next selectable in that direction (explicit navigation, else the nearest active interactable one
//       by position) and selects it. With nothing selected, the first selected object (m_FirstSelected) is
//       selected instead.
//       Returns true when the selection changed (or, for a slider, when the move was used).
//   Submit(): sends ISubmitHandler.OnSubmit to the selected object (a Button invokes onClick). True when a
//       handler received it.
//   Cancel(): sends ICancelHandler.OnCancel to the selected object. True when a handler received it.
// All three do nothing while m_sendNavigationEvents is false. EventSystem.current is the last enabled system.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_systems = new List<EventSystem>();

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;

        private GameObject _currentSelected;
        private bool _selectionGuard;
        [System.NonSerialized] private BaseEventData _dummyData;

        /// <summary>The event system in use: the one enabled last.</summary>
        public static EventSystem current
        {
            get => s_systems.Count > 0 ? s_systems[s_systems.Count - 1] : null;
            set
            {
                int index = s_systems.IndexOf(value);
                if (index >= 0)
                {
                    s_systems.RemoveAt(index);
                    s_systems.Add(value);
                }
            }
        }

        public GameObject currentSelectedGameObject => _currentSelected;

        /// <summary>True while a selection change is sending its deselect and select events.</summary>
        public bool alreadySelecting => _selectionGuard;

        private BaseEventData baseEventDataCache => _dummyData ??= new BaseEventData(this);

        protected override void OnEnable()
        {
            base.OnEnable();
            s_systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_systems.Remove(this);
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            if (_currentSelected == null && m_FirstSelected != null)
            {
                SetSelectedGameObject(m_FirstSelected);
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, baseEventDataCache);
        }

        /// <summary>Sends deselect to the old selection's handlers, then select to the new one's.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (_selectionGuard)
            {
                Debug.LogError("Attempting to select " + (selected ? selected.name : "null") + " while already selecting an object.");
                return;
            }

            _selectionGuard = true;
            try
            {
                if (selected == _currentSelected)
                {
                    return;
                }

                ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.deselectHandler);
                _currentSelected = selected;
                ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                _selectionGuard = false;
            }
        }

        /// <summary>Moves the selection as a navigation key would (see the top of this file).</summary>
        public bool Navigate(MoveDirection direction)
        {
            if (!m_sendNavigationEvents || direction == MoveDirection.None)
            {
                return false;
            }

            if (_currentSelected == null)
            {
                if (m_FirstSelected == null || !m_FirstSelected.activeInHierarchy)
                {
                    return false;
                }

                SetSelectedGameObject(m_FirstSelected);
                return _currentSelected == m_FirstSelected;
            }

            var before = _currentSelected;
            var data = new AxisEventData(this) { moveDir = direction, moveVector = ToVector(direction) };
            ExecuteEvents.Execute(_currentSelected, data, ExecuteEvents.moveHandler);
            return _currentSelected != before || data.used;
        }

        /// <summary>Sends submit to the selected object's handlers, as the submit key would.</summary>
        public bool Submit()
        {
            if (!m_sendNavigationEvents || _currentSelected == null)
            {
                return false;
            }

            return ExecuteEvents.Execute(_currentSelected, new BaseEventData(this), ExecuteEvents.submitHandler);
        }

        /// <summary>Sends cancel to the selected object's handlers, as the cancel key would.</summary>
        public bool Cancel()
        {
            if (!m_sendNavigationEvents || _currentSelected == null)
            {
                return false;
            }

            return ExecuteEvents.Execute(_currentSelected, new BaseEventData(this), ExecuteEvents.cancelHandler);
        }

        private static Vector2 ToVector(MoveDirection direction)
        {
            switch (direction)
            {
                case MoveDirection.Left: return new Vector2(-1f, 0f);
                case MoveDirection.Right: return new Vector2(1f, 0f);
                case MoveDirection.Up: return new Vector2(0f, 1f);
                case MoveDirection.Down: return new Vector2(0f, -1f);
                default: return Vector2.zero;
            }
        }

    }
}
