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

        /// <summary>How far the pointer moved since the last event (a drag's move).</summary>
        public Vector2 delta { get; set; }
    }
}
