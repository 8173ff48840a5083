// Stand-in for Unity: the UnityEngine.UIElements namespace. The game imports it but uses none of its types, so it
// only needs to exist.
namespace UnityEngine.UIElements
{
    internal static class UIElementsNamespace
    {
    }
}
