// Stand-in for Unity: UnityEngine.Tilemaps.Tile (sprite, tint and collider type of a tile).
namespace UnityEngine.Tilemaps
{
    /// <summary>
    /// Unlike Unity's Tile, this has no transform, flags or GetTileData.
    /// </summary>
    public class Tile : TileBase
    {
        public enum ColliderType
        {
            None = 0,
            Sprite = 1,
            Grid = 2,
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private ColliderType m_ColliderType = ColliderType.Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public ColliderType colliderType
        {
            get => m_ColliderType;
            set => m_ColliderType = value;
        }
    }
}
