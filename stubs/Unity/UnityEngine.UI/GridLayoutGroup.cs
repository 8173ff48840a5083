// Stand-in for Unity: UnityEngine.UI.GridLayoutGroup (cell size and spacing; nothing is laid out).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing = new Vector2(0f, 0f);

        public Vector2 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }

        public Vector2 spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }
    }
}
