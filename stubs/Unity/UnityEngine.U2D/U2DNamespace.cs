// Stand-in for Unity: the UnityEngine.U2D namespace. The game imports it but uses none of its types, so it only
// needs to exist.
namespace UnityEngine.U2D
{
    internal static class U2DNamespace
    {
    }
}
