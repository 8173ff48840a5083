// Stand-in for BestHTTP (BestHTTP.SocketIO3.Events): the built-in socket events and their payloads the game handles.
namespace BestHTTP.SocketIO3.Events
{
    public enum SocketIOEventTypes
    {
        Connect,
        Disconnect,
        Error,
    }

    // Payload of the Connect event.
    public sealed class ConnectResponse
    {
        public string sid;
    }

    // Payload of the Error event.
    public sealed class Error
    {
        public string message;
    }
}
