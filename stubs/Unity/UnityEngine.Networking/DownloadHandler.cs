// Stand-in for Unity: UnityEngine.Networking.DownloadHandler and DownloadHandlerBuffer (the body a request received).
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private byte[] _data;

        internal DownloadHandler() { }

        public byte[] data => _data;

        /// <summary>The body as UTF-8 text ("" before anything arrived).</summary>
        public string text => _data == null ? "" : Encoding.UTF8.GetString(_data);

        /// <summary>Called on the loop's thread with the whole body; returns an error message when the body can't be used.</summary>
        internal virtual string Receive(byte[] body, bool success)
        {
            _data = body;
            return null;
        }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }
}
