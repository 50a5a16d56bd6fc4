// Stand-in for UnityEngine.EventSystems.BaseEventData, AxisEventData and MoveDirection (Unity UI): the data
// the event system passes to the handlers.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection
    {
        Left,
        Up,
        Right,
        Down,
        None
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used => m_Used;

        public virtual void Use()
        {
            m_Used = true;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }

        /// <summary>The selected object; setting it selects through the event system.</summary>
        public GameObject selectedObject
        {
            // With no event system this stub gives null and ignores a set, while Unity's
            // BaseEventData uses its event system without a null check.
            get => _eventSystem != null ? _eventSystem.currentSelectedGameObject : null;
            set
            {
                if (_eventSystem != null)
                {
                    _eventSystem.SetSelectedGameObject(value, this);
                }
            }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
            moveVector = Vector2.zero;
            moveDir = MoveDirection.None;
        }

        public Vector2 moveVector { get; set; }

        public MoveDirection moveDir { get; set; }
    }
}
