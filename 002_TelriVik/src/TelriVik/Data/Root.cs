/*
 * Top-level lists of characters from the backend: one for the player's own raiders and one for
 * guild raiders. Each supports removal by token id, and the guild list also maps a token id to its
 * owner's username.
 */
using System;
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.GameServices;

namespace TelriVik.Data
{
    [Serializable]
    public class Root
    {
        public List<RaiderData> raiders = new List<RaiderData>();
        public int spawning;

        public void RemoveTokenID(int tokenIDToRemove)
        {
            for (var i = 0; i < raiders.Count; i++)
            {
                var raider = raiders[i];
                // Removes only the first raider with that id; an unknown id changes nothing.
                if (raider.tokenId == tokenIDToRemove)
                {
                    raiders.RemoveAt(i);
                    break;
                }
            }
        }
    }
    
    [Serializable]
    public class GuildRoot
    {
        public List<GuildRaiderData> raiders = new List<GuildRaiderData>();
        public int spawning;

        public void RemoveTokenID(int tokenIDToRemove)
        {
            for (var i = 0; i < raiders.Count; i++)
            {
                var raider = raiders[i];
                if (raider.tokenId == tokenIDToRemove)
                {
                    raiders.RemoveAt(i);
                    break;
                }
            }
        }
        
        public string GetUserName(int tokenId)
        {
            for (int i = 0; i < raiders.Count; i++)
            {
                if(raiders[i].tokenId == tokenId)
                { 
                    return raiders[i].username; 
                }
            }
            // A token id missing from the guild list falls back to the current player's username
            // from PlayerData.
            return ServiceLocator.Get<PlayerData>().PlayerUsername;
        }
    }
}
