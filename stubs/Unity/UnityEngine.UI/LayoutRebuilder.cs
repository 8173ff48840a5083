// Stand-in for Unity: UnityEngine.UI.LayoutRebuilder (nothing is laid out, so a rebuild has nothing to do).
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
