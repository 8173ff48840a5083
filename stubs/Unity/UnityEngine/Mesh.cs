// Stand-in for Unity: UnityEngine.Mesh (vertices, uv and triangles kept as copies; nothing is drawn).
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [SerializeField] private Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] private Vector2[] m_Uv = new Vector2[0];
        [SerializeField] private int[] m_Triangles = new int[0];

        public Mesh() { }

        /// <summary>
        /// Any array is taken without checking it against the triangles already set; Unity logs an
        /// error and refuses a vertex array too short for the indices the triangles use.
        /// </summary>
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        public Vector2[] uv
        {
            get => (Vector2[])m_Uv.Clone();
            set
            {
                value ??= new Vector2[0];
                if (value.Length != 0 && value.Length != m_Vertices.Length)
                {
                    Debug.LogError("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                    return;
                }
                m_Uv = (Vector2[])value.Clone();
            }
        }

        /// <summary>As Unity, refuses a list that isn't whole triangles or points past the vertices.</summary>
        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set
            {
                value ??= new int[0];
                if (value.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                if (Array.Exists(value, i => i < 0 || i >= m_Vertices.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                m_Triangles = (int[])value.Clone();
            }
        }
    }
}
