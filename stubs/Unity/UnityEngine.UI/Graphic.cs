// Stand-in for Unity: UnityEngine.UI.Graphic (colour, material and rect of a UI element; nothing is drawn).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        /// <summary>The assigned material, else the shared default UI material.</summary>
        public virtual Material material
        {
            get => m_Material != null ? m_Material : DefaultMaterial;
            set => m_Material = value;
        }

        /// <summary>No mask changes the material here, so this is the material itself.</summary>
        public Material materialForRendering => material;

        /// <summary>Whether a parent mask may change how this is drawn.</summary>
        public bool maskable { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;

        private static Material DefaultMaterial
        {
            get
            {
                if (s_DefaultMaterial == null)
                {
                    s_DefaultMaterial = (Material)Activator.CreateInstance(typeof(Material), true);
                    s_DefaultMaterial.name = "Default UI Material";
                }
                return s_DefaultMaterial;
            }
        }
    }
}
