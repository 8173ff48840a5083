// Stand-in for Unity: UnityEngine.Renderer (enabled, material, sorting order); nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [SerializeField] private int m_SortingOrder;
        private Material _instance;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        /// <summary>
        /// As in Unity, reading gives this renderer its own copy of the shared material the first time, so changes to it
        /// touch this renderer only; setting replaces the material.
        /// </summary>
        public Material material
        {
            get
            {
                if (_instance != null) return _instance;
                Material shared = m_Material != null ? m_Material : Material.Default;
                _instance = new Material(shared);
                _instance.name = shared.name + " (Instance)";
                m_Material = _instance;
                return _instance;
            }
            set
            {
                m_Material = value;
                _instance = value;
            }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>Whether it would be drawn: enabled, active and with something to draw (there is no screen to cull against).</summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy && HasContent;

        internal virtual bool HasContent => true;
    }
}
