// Stand-in for Unity: UnityEngine.Networking.UploadHandler and UploadHandlerRaw (the body a request sends).
using System;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        private readonly byte[] _data;

        internal UploadHandler(byte[] data) => _data = data ?? new byte[0];

        public byte[] data => _data;

        /// <summary>Sent as Content-Type unless the request sets that header itself; null means application/octet-stream.</summary>
        public string contentType { get; set; }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) : base(data) { }
    }
}
