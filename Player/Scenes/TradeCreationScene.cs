namespace TelriVik.Player
{
    /// <summary>The TradeCreation scene (built by the [trading] work; empty until then).</summary>
    public static class TradeCreationScene
    {
        public static void Build()
        {
        }
    }
}
