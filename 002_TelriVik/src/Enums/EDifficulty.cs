namespace Enums
{
    /// <summary>
    /// Sent to the server as ToString().ToUpper(): NORMAL or HEROIC.
    /// </summary>
    public enum EDifficulty
    {
        Normal = 0,
        Heroic = 1,
    }
}
