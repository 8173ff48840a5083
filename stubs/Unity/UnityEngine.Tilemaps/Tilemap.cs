// Stand-in for Unity: UnityEngine.Tilemaps.Tilemap — the tile of each cell, cells one unit square in the tilemap's local space.
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public sealed class Tilemap : Behaviour
    {
        [Serializable]
        private struct Cell
        {
            public Vector3Int position;
            public TileBase tile;
        }

        [SerializeField] private List<Cell> m_Cells = new List<Cell>();

        /// <summary>Puts the tile in the cell, or empties the cell for null.</summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            int index = m_Cells.FindIndex(c => c.position == position);
            if (index >= 0) m_Cells.RemoveAt(index);
            if (tile != null) m_Cells.Add(new Cell { position = position, tile = tile });
        }

        /// <summary>Stand-in API: the cells whose tile has a collider (what a TilemapCollider2D would collide with).</summary>
        internal HashSet<Vector2Int> ColliderCells()
        {
            var cells = new HashSet<Vector2Int>();
            foreach (Cell c in m_Cells)
            {
                if (c.tile is Tile t && t.colliderType != Tile.ColliderType.None) cells.Add(new Vector2Int(c.position.x, c.position.y));
            }
            return cells;
        }

        /// <summary>The cell holding a world position, on Unity's default 2D grid: cells of size (1, 1, 0), so z is 0.</summary>
        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            Vector3 local = transform.InverseTransformPoint(worldPosition);
            return new Vector3Int(Mathf.FloorToInt(local.x), Mathf.FloorToInt(local.y), 0);
        }
    }
}
