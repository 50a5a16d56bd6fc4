// Stand-in for UnityEngine.InputSystem.UI.InputSystemUIInputModule (Input System package): the input module on
// the EventSystem's object that feeds the event system from actions. Each frame it reads its move action and
// moves the selection (EventSystem.Navigate) when a direction is first pushed, then again after the repeat
// delay and at the repeat rate while it is held; its submit and cancel actions, where set, send submit and
// cancel to the selection when pressed. Unset actions are not read.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : UIBehaviour
    {
        private const float MoveDeadzone = 0.6f;

        [SerializeField] private InputActionAsset m_ActionsAsset;
        [SerializeField] private InputActionReference m_MoveAction;
        [SerializeField] private InputActionReference m_SubmitAction;
        [SerializeField] private InputActionReference m_CancelAction;
        [SerializeField] private float m_MoveRepeatDelay = 0.5f;
        [SerializeField] private float m_MoveRepeatRate = 0.1f;

        private MoveDirection _heldDirection = MoveDirection.None;
        private float _nextMoveTime;

        public InputActionAsset actionsAsset
        {
            get => m_ActionsAsset;
            set => m_ActionsAsset = value;
        }

        public InputActionReference move
        {
            get => m_MoveAction;
            set => m_MoveAction = value;
        }

        public InputActionReference submit
        {
            get => m_SubmitAction;
            set => m_SubmitAction = value;
        }

        public InputActionReference cancel
        {
            get => m_CancelAction;
            set => m_CancelAction = value;
        }

        public float moveRepeatDelay
        {
            get => m_MoveRepeatDelay;
            set => m_MoveRepeatDelay = value;
        }

        public float moveRepeatRate
        {
            get => m_MoveRepeatRate;
            set => m_MoveRepeatRate = value;
        }

        /// <summary>
        /// Actions are read only when something else has enabled them, because this stub never
        /// enables them, while Unity's module enables its actions itself while it is enabled. Only
        /// move, submit and cancel exist here: no pointer, click or scroll input reaches the event
        /// system.
        /// </summary>
        private void Update()
        {
            var eventSystem = GetComponent<EventSystem>();
            if (eventSystem == null || !eventSystem.isActiveAndEnabled || EventSystem.current != eventSystem)
            {
                return;
            }

            ProcessMove(eventSystem);
            if (Pressed(m_SubmitAction))
            {
                eventSystem.Submit();
            }
            if (Pressed(m_CancelAction))
            {
                eventSystem.Cancel();
            }
        }

        private void ProcessMove(EventSystem eventSystem)
        {
            InputAction action = m_MoveAction != null ? m_MoveAction.action : null;
            Vector2 value = action != null && action.enabled ? action.ReadValue<Vector2>() : Vector2.zero;
            MoveDirection direction = ToDirection(value);
            if (direction == MoveDirection.None)
            {
                _heldDirection = MoveDirection.None;
                return;
            }

            float now = Time.unscaledTime;
            if (direction != _heldDirection)
            {
                _heldDirection = direction;
                _nextMoveTime = now + m_MoveRepeatDelay;
            }
            else if (now >= _nextMoveTime)
            {
                _nextMoveTime = now + m_MoveRepeatRate;
            }
            else
            {
                return;
            }
            eventSystem.Navigate(direction);
        }

        private static bool Pressed(InputActionReference reference)
        {
            InputAction action = reference != null ? reference.action : null;
            return action != null && action.enabled && action.WasPressedThisFrame();
        }

        private static MoveDirection ToDirection(Vector2 value)
        {
            if (value.sqrMagnitude < MoveDeadzone * MoveDeadzone)
            {
                return MoveDirection.None;
            }
            if (Mathf.Abs(value.x) > Mathf.Abs(value.y))
            {
                return value.x > 0f ? MoveDirection.Right : MoveDirection.Left;
            }
            return value.y > 0f ? MoveDirection.Up : MoveDirection.Down;
        }
    }
}
