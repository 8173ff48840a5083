namespace TelriVik.Player
{
    /// <summary>The Socketing scene (built by the [gems] work; empty until then).</summary>
    public static class SocketingScene
    {
        public static void Build()
        {
        }
    }
}
