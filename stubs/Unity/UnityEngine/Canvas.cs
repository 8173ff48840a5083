// Stand-in for Unity: UnityEngine.Canvas (enabled flag, event camera, sorting layer; nothing is drawn).
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private Camera m_Camera;
        [SerializeField] private string m_SortingLayerName = "Default";

        public Camera worldCamera
        {
            get => m_Camera;
            set => m_Camera = value;
        }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value;
        }

        /// <summary>Nothing is laid out or drawn, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }
}
