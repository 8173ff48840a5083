// Stand-in for BestHTTP (BestHTTP): HTTPResponse, only what the game reads.
namespace BestHTTP
{
    public sealed class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data, bool isFromCache)
        {
            StatusCode = statusCode;
            Message = message ?? "";
            Data = data;
            IsFromCache = isFromCache;
        }

        /// <summary>
        /// Internal here, while BestHTTP makes StatusCode and Data public.
        /// </summary>
        internal int StatusCode { get; }
        internal byte[] Data { get; }

        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string Message { get; }
        public bool IsFromCache { get; }
    }
}
