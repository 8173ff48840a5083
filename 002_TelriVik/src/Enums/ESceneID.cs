namespace Enums
{
    /// <summary>
    /// Scene keys for ScenesTransitionManager. None is what GetActiveScene returns when no
    /// registered scene is active.
    /// </summary>
    public enum ESceneID
    {
        None = 0,
        Login = 1,
        MainMenu = 2,
        Dungeon = 3,
        Combat = 4,
        DungeonCompleted = 5,
        TradeHome = 6,
        TradeCreation = 7,
        Forge = 8,
        Laz = 9,
        Socketing = 10,
        GemReveal = 11,
    }
}
