namespace TelriVik.Player
{
    /// <summary>The Combat scene (built by the [combat] work; empty until then).</summary>
    public static class CombatScene
    {
        public static void Build()
        {
        }
    }
}
