// Stand-in for Unity: UnityEngine.EventSystems.BaseEventData and PointerEventData.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        // The sending system is not kept: nothing reads it.
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }
    }
}
