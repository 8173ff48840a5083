namespace Gameplay.Dungeons.Enums
{
    /// <summary>
    /// What each cell of a Dungeon or DungeonRoom grid holds. Empty is 0, the value of a new grid.
    /// </summary>
    public enum ELogicalTiles
    {
        Empty = 0,
        Floor = 1,
        Door = 2,
        Wall = 3,
        Stairs = 4,
    }
}
