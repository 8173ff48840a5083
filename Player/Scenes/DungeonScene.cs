namespace TelriVik.Player
{
    /// <summary>The Dungeon scene (built by the [dungeon] work; empty until then).</summary>
    public static class DungeonScene
    {
        public static void Build()
        {
        }
    }
}
