/*
 * Holds a character's appearance as three part names (body, face, hair). It turns each part into a
 * Texture2D by requesting a PNG from the PlayerData download service. The request path is an
 * AssetsConstants prefix, the part name and ".png". One overload downloads the parts in sequence
 * and reports completion through a callback. The other starts all three as coroutines on a
 * caller-supplied MonoBehaviour and gives no completion signal, so callers check
 * AllTexturesDownloaded instead. Textures sit in fields that Newtonsoft.Json skips, so only the
 * part names travel with the data.
 */
using System;
using TelriVik.Core;
using TelriVik.GameConstants;
using TelriVik.GameServices;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace TelriVik.Data
{
    [Serializable]
    public class Avatar
    {
        public string body;
        public string face;
        public string hair;

        /// <summary>
        /// Filled only by the download callbacks or the property setters; JsonIgnore keeps
        /// Newtonsoft.Json from writing or reading them.
        /// </summary>
        [JsonIgnore] private Texture2D _bodyTexture;
        [JsonIgnore] private Texture2D _faceTexture;
        [JsonIgnore] private Texture2D _hairTexture;

        [JsonIgnore]
        public Texture2D BodyTexture
        {
            get => _bodyTexture;
            set => _bodyTexture = value;
        }

        [JsonIgnore]
        public Texture2D FaceTexture
        {
            get => _faceTexture;
            set => _faceTexture = value;
        }

        [JsonIgnore]
        public Texture2D HairTexture
        {
            get => _hairTexture;
            set => _hairTexture = value;
        }

        /// <summary>
        /// The downloads are chained body, then face, then hair. If any part is null the chain
        /// stops there and the callback is invoked at that point.
        /// </summary>
        public void DownloadTextures([CanBeNull] Action callback = null, bool reDownload = true)
        {
            // Unloading Unused Assets before downloading textures
            Resources.UnloadUnusedAssets();
            
            if (body != null)
            {
                // The face request is issued only from inside this body callback, so each part
                // waits for the one before it; reDownload is passed unchanged to every request.
                ServiceLocator.Get<PlayerData>().VoidSendDownloadRequest(AssetsConstants.Body + body + ".png",
                    tex =>
                    {
                        _bodyTexture = tex;

                        // Set face tex
                        if (face != null)
                        {
                            ServiceLocator.Get<PlayerData>().VoidSendDownloadRequest(AssetsConstants.Face + face + ".png",
                                faceTex =>
                                {
                                    _faceTexture = faceTex;

                                    // Set hair tex
                                    if (hair != null)
                                    {
                                        ServiceLocator.Get<PlayerData>().VoidSendDownloadRequest(AssetsConstants.Hair + hair + ".png",
                                            hairTex =>
                                            {
                                                _hairTexture = hairTex;
                                                // Reached only when the hair download reports back,
                                                // so the callback runs after all three fields have
                                                // been stored.
                                                callback?.Invoke();
                                            }, reDownload);
                                    }
                                    else
                                    {
                                        callback?.Invoke();
                                    }
                                }, reDownload);
                        }
                        else
                        {
                            callback?.Invoke();
                        }
                    }, reDownload);
            }
            else
            {
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Starts all requests at once with reDownload forced to true and returns without waiting
        /// or unloading unused assets; the coroutines stop if coroutiner is destroyed or its
        /// GameObject is deactivated.
        /// </summary>
        public void DownloadTextures(MonoBehaviour coroutiner)
        {
            // Set body tex
            if (body != null)
            {
                coroutiner.StartCoroutine(ServiceLocator.Get<PlayerData>().SendDownloadRequest(
                    AssetsConstants.Body + body + ".png",
                    tex => { _bodyTexture = tex; }, true));
            }

            // Set face tex
            if (face != null)
            {
                coroutiner.StartCoroutine(ServiceLocator.Get<PlayerData>().SendDownloadRequest(
                    AssetsConstants.Face + face + ".png",
                    tex => { _faceTexture = tex; }, true));
            }

            // Set hair tex
            if (hair != null)
            {
                coroutiner.StartCoroutine(ServiceLocator.Get<PlayerData>().SendDownloadRequest(
                    AssetsConstants.Hair + hair + ".png",
                    tex => { _hairTexture = tex; }, true));
            }
        }

        /// <summary>
        /// Relies on UnityEngine.Object's implicit bool conversion, so a texture never set or since
        /// destroyed counts as missing; a null part name keeps this false unless that texture was
        /// set through its property.
        /// </summary>
        public bool AllTexturesDownloaded()
        {
            return BodyTexture && FaceTexture && HairTexture;
        }
    }
}
