namespace TelriVik.Player
{
    /// <summary>The TradeHome scene (built by the [trading] work; empty until then).</summary>
    public static class TradeHomeScene
    {
        public static void Build()
        {
        }
    }
}
