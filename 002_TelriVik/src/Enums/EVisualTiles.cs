/*
 * The tile kinds a dungeon map is laid out from: empty space, floor, stairs, end, doors and walls.
 */
namespace Enums
{
    /// <summary>
    /// Keys of DungeonTileSet's tile lists.
    /// </summary>
    public enum EVisualTiles
    {
        Empty = 0,
        Floor = 1,
        Stairs = 2,
        EndOfDungeon = 3,
        DoorHorizontal = 4,
        DoorVertical = 5,
        /// <summary>
        /// The eight wall pieces run clockwise from the top-left corner.
        /// </summary>
        WallTopLeft = 6,
        WallTop = 7,
        WallTopRight = 8,
        WallRight = 9,
        WallBottomRight = 10,
        WallBottom = 11,
        WallBottomLeft = 12,
        WallLeft = 13,
    }
}
