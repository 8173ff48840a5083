// Stand-in for Unity: UnityEngine.Tilemaps.TileBase (the asset a tilemap cell holds).
namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }
}
