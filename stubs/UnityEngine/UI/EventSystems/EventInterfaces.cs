// Stand-in for the handler interfaces of UnityEngine.EventSystems (Unity UI) that the event system sends.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// EventSystem sends these to its selected object through ExecuteEvents on selection and
    /// navigation.
    /// </summary>
    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IMoveHandler : IEventSystemHandler
    {
        void OnMove(AxisEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }
}
