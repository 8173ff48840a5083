namespace Enums
{
    /// <summary>
    /// Names equal the server's change type strings; callers compare them with ToString().
    /// </summary>
    public enum ECombatChangeType
    {
        participant = 0,
        instant = 1,
        effect = 2,
        item = 3,
        message = 4,
    }
}
