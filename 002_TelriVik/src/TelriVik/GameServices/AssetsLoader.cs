/*
 * Downloads remote textures and audio clips and hands each result to a callback. Textures go
 * through PlayerData's download coroutine, and audio goes through a UnityWebRequest coroutine.
 * Both coroutines run on this component, which registers itself with ServiceLocator when
 * initialized.
 */
using TelriVik.Core;
using System;
using System.Collections;
using Extensions;
using UnityEngine;
using UnityEngine.Networking;

namespace TelriVik.GameServices
{
    public class AssetsLoader : GameService
    {
        public override void InitializeService()
        {
            ServiceLocator.Register<AssetsLoader>(this);
            _isServiceInitialized = true;
            base.InitializeService();
        }

        public void GetAssetTexture(string assetURL, Action<Texture2D> callback)
        {
            // The coroutine is started on this component, so it runs only while this object stays
            // active.
            StartCoroutine(ServiceLocator.Get<PlayerData>().SendDownloadRequest(assetURL, (tex) =>
            {
                callback.Invoke(tex);
            }, false));
        }

        public void GetAssetAudio(string assetURL, Action<AudioClip> callback)
        {
            StartCoroutine(DownloadAudio(assetURL, callback));
        }

        private static IEnumerator DownloadAudio(string assetPath, Action<AudioClip> callback)
        {
            // The audio type is taken from the URL by an extension method.
            using var request = UnityWebRequestMultimedia.GetAudioClip(assetPath, assetPath.GetAudioTypeFromURL());
            yield return request.SendWebRequest();
            AudioClip myClip = null;
            // The callback is invoked exactly once: with null after a connection or protocol
            // error, and with the handler's clip for any other result. The request is disposed
            // when the coroutine ends, after the callback.
            switch (request.result)
            {
                case UnityWebRequest.Result.ConnectionError:
                case UnityWebRequest.Result.ProtocolError:
                {
                    Debug.Log(assetPath + " not found - " + request.error);
                    break;
                }
                default:
                {
                    myClip = ((DownloadHandlerAudioClip)request.downloadHandler).audioClip;
                    break;
                }
            }

            callback.Invoke(myClip);
        }
    }
}
