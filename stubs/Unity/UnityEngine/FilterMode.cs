// Stand-in for Unity: UnityEngine.FilterMode (the member the game sets on textures).
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }
}
