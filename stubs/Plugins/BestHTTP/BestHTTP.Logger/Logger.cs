// Stand-in for BestHTTP (BestHTTP.Logger): the log level setting the game makes.
namespace BestHTTP.Logger
{
    public enum Loglevels
    {
        Error,
    }

    // HTTPManager.Logger: only its level is set; the stand-in writes no logs of its own.
    public sealed class HttpLogger
    {
        public Loglevels Level { get; set; } = Loglevels.Error;
    }
}
