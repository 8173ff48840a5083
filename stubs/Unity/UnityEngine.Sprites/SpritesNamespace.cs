// Stand-in for Unity: the UnityEngine.Sprites namespace. The game imports it but uses none of its types, so it only
// needs to exist.
namespace UnityEngine.Sprites
{
    internal static class SpritesNamespace
    {
    }
}
