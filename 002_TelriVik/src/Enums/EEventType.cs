namespace Enums
{
    /// <summary>
    /// Names equal the server's eventType strings; callers compare them with ToString().
    /// </summary>
    public enum EEventType
    {
        intro = 0,
        explore = 1,
        combat = 2,
        duel_combat = 3,
        stat_choice = 4,
        text_choice = 5,
        loot_result = 6,
        duel_result = 7,
    }
}
