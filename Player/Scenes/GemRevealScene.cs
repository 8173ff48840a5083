namespace TelriVik.Player
{
    /// <summary>The GemReveal scene (built by the [gems] work; empty until then).</summary>
    public static class GemRevealScene
    {
        public static void Build()
        {
        }
    }
}
