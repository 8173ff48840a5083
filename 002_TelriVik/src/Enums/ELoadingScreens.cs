namespace Enums
{
    /// <summary>
    /// Index into LoadingScreen's screen list; IsIntroActive reads index 1, so Intro must stay 1.
    /// </summary>
    public enum ELoadingScreens
    {
        Basic = 0,
        Intro = 1,
    }
}
