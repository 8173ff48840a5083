namespace TelriVik.Player
{
    /// <summary>The Forge scene (built by the [forging] work; empty until then).</summary>
    public static class ForgeScene
    {
        public static void Build()
        {
        }
    }
}
