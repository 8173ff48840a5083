// Stand-in for Unity: UnityEngine.ColorUtility (only what the game calls).
namespace UnityEngine
{
    public static class ColorUtility
    {
        // Eight upper-case hex digits without '#': Color.red gives "FF0000FF".
        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
        }
    }
}
