// Stand-in for Unity: UnityEngine.CompositeCollider2D — holds the outline paths of a merged collider; no physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CompositeCollider2D : Behaviour
    {
        [Serializable]
        private class Path
        {
            public Vector2[] points = new Vector2[0];
        }

        [SerializeField] private List<Path> m_Paths = new List<Path>();

        public int pathCount => m_Paths.Count;

        /// <summary>Clears <paramref name="points"/> and fills it with path <paramref name="index"/>; returns the point count.</summary>
        public int GetPath(int index, List<Vector2> points)
        {
            if (index < 0 || index >= m_Paths.Count) throw new ArgumentOutOfRangeException(nameof(index), $"Path {index} does not exist.");
            if (points == null) throw new ArgumentNullException(nameof(points));
            points.Clear();
            points.AddRange(m_Paths[index].points);
            return m_Paths[index].points.Length;
        }

        /// <summary>Stand-in API: sets the outlines (in Unity they come from the merged tile colliders).</summary>
        public void SetPaths(params Vector2[][] paths)
        {
            m_Paths.Clear();
            foreach (Vector2[] p in paths) m_Paths.Add(new Path { points = (Vector2[])p.Clone() });
        }
    }
}
