// Stand-in for UnityEngine.UI.Slider (Unity UI): a value between minValue and maxValue (whole numbers if
// asked) that raises onValueChanged; left and right navigation step it (a tenth of the range, or 1).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                m_WholeNumbers = value;
                Set(m_Value, true);
            }
        }

        public virtual float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        private float stepSize => m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;

        public virtual void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        /// <summary>
        /// Unity's Slider also moves its fill and handle rects here; this stub has neither and
        /// keeps only the number and the event.
        /// </summary>
        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }

            if (m_Value == newValue)
            {
                return;
            }

            m_Value = newValue;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(newValue);
            }
        }

        /// <summary>Left and right step the value while no explicit neighbour is set that way.</summary>
        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }

            // Unity also checks the slider's direction, stepping on up and down when it is
            // vertical and flipping the sign when it is reversed; this stub has no direction, so
            // only left and right step, always as left-to-right.
            switch (eventData.moveDir)
            {
                case MoveDirection.Left when FindSelectableOnLeft() == null:
                    Set(value - stepSize);
                    eventData.Use();
                    break;
                case MoveDirection.Right when FindSelectableOnRight() == null:
                    Set(value + stepSize);
                    eventData.Use();
                    break;
                default:
                    base.OnMove(eventData);
                    break;
            }
        }

        /// <summary>Automatic navigation keeps left and right for the value.</summary>
        public override Selectable FindSelectableOnLeft()
        {
            return navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnLeft();
        }

        public override Selectable FindSelectableOnRight()
        {
            return navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnRight();
        }
    }
}
