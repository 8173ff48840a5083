// Stand-in for Unity: UnityEngine.UI.CanvasScaler (the reference resolution).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Nothing scales the canvas, unlike Unity.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set => m_ReferenceResolution = value;
        }
    }
}
