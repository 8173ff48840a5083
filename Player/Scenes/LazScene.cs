namespace TelriVik.Player
{
    /// <summary>The Laz scene (built by the [inventory] work; empty until then).</summary>
    public static class LazScene
    {
        public static void Build()
        {
        }
    }
}
