namespace TelriVik.Player
{
    /// <summary>The DungeonCompleted scene (built by the [combat] work; empty until then).</summary>
    public static class DungeonCompletedScene
    {
        public static void Build()
        {
        }
    }
}
