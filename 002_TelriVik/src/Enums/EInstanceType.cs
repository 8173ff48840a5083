namespace Enums
{
    /// <summary>
    /// Names equal the server's instanceType strings; callers compare them with ToString().
    /// </summary>
    public enum EInstanceType
    {
        ENDLESS_DUNGEON = 0,
        RANKED_PVP = 1,
        UNRANKED_PVP = 2,
        CUSTOM_PVP = 3,
        MEMENTO_MORI = 4,
        GLIMMER_OF_HOPE = 5,
    }
}
