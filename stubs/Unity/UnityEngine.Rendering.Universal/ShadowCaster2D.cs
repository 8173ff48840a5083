// Stand-in for Unity URP: UnityEngine.Rendering.Universal.ShadowCaster2D — the shape a 2D shadow is cast from.
// 001_part writes the private fields m_ShapePath and m_ShapePathHash by reflection, so they keep those names.
namespace UnityEngine.Rendering.Universal
{
    public sealed class ShadowCaster2D : MonoBehaviour
    {
        [SerializeField] private Vector3[] m_ShapePath = new Vector3[0];
#pragma warning disable CS0649 // written by reflection (001_part)
        [SerializeField] private int m_ShapePathHash;
#pragma warning restore CS0649
        [SerializeField] private bool m_SelfShadows;
        private int _builtHash;
        private Mesh _mesh;

        public bool selfShadows
        {
            get => m_SelfShadows;
            set => m_SelfShadows = value;
        }

        public Vector3[] shapePath => m_ShapePath;

        /// <summary>As URP does each frame: rebuilds the shadow mesh from the shape when the shape's hash has changed.</summary>
        public void Update()
        {
            if (_mesh != null && _builtHash == m_ShapePathHash) return;
            _mesh ??= new Mesh();
            _mesh.vertices = m_ShapePath ?? new Vector3[0];
            _builtHash = m_ShapePathHash;
        }
    }
}
