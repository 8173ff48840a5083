// Stand-in for Unity: UnityEngine.CompositeCollider2D — holds the outline paths of a merged collider (a Tilemap's on the same object); no physics.
using System;
using System.Collections.Generic;
using System.Linq;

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

        public int pathCount
        {
            get
            {
                MergeTilemap();
                return m_Paths.Count;
            }
        }

        // With a Tilemap on the same object, the outlines are those of its colliding tiles merged (as Unity's composite
        // of a TilemapCollider2D gives): one closed path per boundary, corners only, in the tilemap's local units.
        private void MergeTilemap()
        {
            var tilemap = GetComponent<Tilemaps.Tilemap>();
            if (tilemap == null) return;
            HashSet<Vector2Int> solid = tilemap.ColliderCells();
            // Each exposed side of a solid cell is an edge going round the solid counter-clockwise.
            var edges = new Dictionary<Vector2Int, List<Vector2Int>>();
            var one = new Vector2Int(1, 1);
            void Edge(Vector2Int from, Vector2Int to)
            {
                if (!edges.TryGetValue(from, out var list)) edges[from] = list = new List<Vector2Int>();
                list.Add(to);
            }
            foreach (Vector2Int c in solid)
            {
                if (!solid.Contains(c + Vector2Int.down)) Edge(c, c + Vector2Int.right);
                if (!solid.Contains(c + Vector2Int.right)) Edge(c + Vector2Int.right, c + one);
                if (!solid.Contains(c + Vector2Int.up)) Edge(c + one, c + Vector2Int.up);
                if (!solid.Contains(c + Vector2Int.left)) Edge(c + Vector2Int.up, c);
            }
            m_Paths.Clear();
            while (edges.Count > 0)
            {
                Vector2Int start = edges.Keys.First();
                var loop = new List<Vector2Int> { start };
                Vector2Int at = start, direction = Vector2Int.zero;
                do
                {
                    List<Vector2Int> outgoing = edges[at];
                    // Where two outlines touch at a corner, keep to the left turn so each boundary closes on itself.
                    Vector2Int left = new Vector2Int(-direction.y, direction.x);
                    int pick = outgoing.FindIndex(to => to - at == left);
                    if (pick < 0) pick = 0;
                    Vector2Int next = outgoing[pick];
                    outgoing.RemoveAt(pick);
                    if (outgoing.Count == 0) edges.Remove(at);
                    direction = next - at;
                    at = next;
                    loop.Add(at);
                } while (at != start && edges.ContainsKey(at));
                loop.RemoveAt(loop.Count - 1);
                // Corners only: a point between two edges of the same direction is dropped.
                var corners = loop.Where((p, i) =>
                    p - loop[(i + loop.Count - 1) % loop.Count] != loop[(i + 1) % loop.Count] - p).ToList();
                m_Paths.Add(new Path { points = corners.Select(p => new Vector2(p.x, p.y)).ToArray() });
            }
        }

        /// <summary>Clears <paramref name="points"/> and fills it with path <paramref name="index"/>; returns the point count.</summary>
        public int GetPath(int index, List<Vector2> points)
        {
            if (index < 0 || index >= m_Paths.Count) throw new ArgumentOutOfRangeException(nameof(index), $"Path {index} does not exist.");
            if (points == null) throw new ArgumentNullException(nameof(points));
            points.Clear();
            points.AddRange(m_Paths[index].points);
            return m_Paths[index].points.Length;
        }
    }
}
