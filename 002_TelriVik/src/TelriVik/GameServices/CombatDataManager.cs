/*
 * Initializes the combat actions cache along with the base manager, and loads combat background
 * textures through the AssetsLoader service.
 */
using System;
using Newtonsoft.Json;
using Sentry;
using UnityEngine;
using TelriVik.Data;
using Extensions;
using TelriVik.Core;

namespace TelriVik.GameServices
{
    public class CombatDataManager : Manager
    {
        [SerializeField] private CombatActionsManager _combatActionsManager;
        public CombatActionsManager CombatActions => _combatActionsManager;
        public override void InitializeManager()
        {
            base.InitializeManager();
            _combatActionsManager.Initialize();
            _managerInitialized = true;
        }

        public static void DownloadCombatBackground(string url, Action<Texture2D> onBackgroundDownloaded)
        {
            // A URL under the fixed storage prefix is cut down to its relative path before
            // loading; any other URL is passed on unchanged.
            if (url.StartsWith("https://storage.googleapis.com/example-game-assets/"))
            {
                url = url.Replace("https://storage.googleapis.com/example-game-assets/", "");
            }
            ServiceLocator.Get<AssetsLoader>().GetAssetTexture(url, onBackgroundDownloaded);
        }
    }
}
