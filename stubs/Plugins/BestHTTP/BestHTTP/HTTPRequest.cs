// Stand-in for BestHTTP (BestHTTP): HTTPRequest, a GET that gives a texture, only what the game calls.
using System;
using System.Threading.Tasks;
using BestHTTP.Caching;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPRequest
    {
        private readonly Uri _uri;

        public HTTPRequest(Uri uri)
        {
            _uri = uri;
        }

        // Neither read from nor written to the cache.
        public bool DisableCache { get; set; }

        // Set before the task completes; null while running and when no answer came (the task then faults).
        public HTTPResponse Response { get; private set; }

        /// <summary>
        /// GETs the URI (or takes it from the cache) and decodes the body into a Texture2D. The texture is made on the
        /// player loop's thread. An answer other than 2xx faults the task, with Response set.
        /// </summary>
        public Task<Texture2D> GetAsTexture2DAsync()
        {
            var completion = new TaskCompletionSource<Texture2D>();
            if (!DisableCache && HTTPCacheService.TryGet(_uri, out byte[] cached))
            {
                Finish(new HTTPResponse(200, "OK", cached, true), completion);
                return completion.Task;
            }
            _ = Download(completion);
            return completion.Task;
        }

        private async Task Download(TaskCompletionSource<Texture2D> completion)
        {
            try
            {
                using var answer = await HTTPManager.Client.GetAsync(_uri).ConfigureAwait(false);
                byte[] body = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, body, false);
                PlayerLoop.Post(() => Finish(response, completion));
            }
            catch (Exception e)
            {
                PlayerLoop.Post(() => completion.TrySetException(e));
            }
        }

        private void Finish(HTTPResponse response, TaskCompletionSource<Texture2D> completion)
        {
            Response = response;
            if (!response.IsSuccess)
            {
                completion.TrySetException(new Exception($"{_uri}: {response.StatusCode} {response.Message}"));
                return;
            }
            if (!DisableCache && !response.IsFromCache) HTTPCacheService.Store(_uri, response.Data);
            // As in Unity, data that isn't an image leaves a small placeholder texture (callers check the size).
            var texture = new Texture2D(2, 2);
            texture.LoadImage(response.Data);
            completion.TrySetResult(texture);
        }
    }
}
