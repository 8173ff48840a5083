/*
 * Models equipment both as deserialized from the backend and as sent back to it. Item keeps the
 * raw string fields and derives enum fields from them in FillEnums. It downloads an icon and, for
 * the dress, main-hand and helmet slots, a slot texture through the PlayerData download service.
 * InventoryItem pairs an item with its equipped flag and forwards texture downloads. The nested
 * *Server classes copy the data into shapes whose empty parts Newtonsoft.Json leaves out.
 * FillEnums must run before anything that switches on eSlot or reads eRarity, because
 * Newtonsoft.Json skips those fields.
 */
using System;
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.GameConstants;
using TelriVik.GameServices;
using Enums;
using Extensions;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace TelriVik.Data
{
    [Serializable]
    public class InventoryItem
    {
        public bool equipped;
        public Item item;

        // For sending data to be blockchain ready
        [Serializable]
        public class InventoryItemServer
        {
            public bool equipped;
            public Item.ItemServer item;

            /// <summary>
            /// The ItemServer copy has no requirements, statAffinity, gem_sockets or traded fields,
            /// so those are not sent.
            /// </summary>
            public InventoryItemServer(InventoryItem inventoryItem)
            {
                equipped = inventoryItem.equipped;
                item = new Item.ItemServer(inventoryItem.item);
            }
        }

        /// <summary>
        /// New inventory entries always start unequipped.
        /// </summary>
        public InventoryItem(Item newItem)
        {
            item = newItem;
            equipped = false;
        }

        /// <summary>
        /// Passes no reDownload, so Item.DownloadItemTextures uses its default of false here.
        /// </summary>
        public void DownloadItemTextures(Action callback = null, bool onlyIcon = false)
        {
            item.DownloadItemTextures(callback, onlyIcon);
        }
    }

    [Serializable]
    public class Item
    {
        public string rarity;
        public string internalName;
        public string name;
        public string category;
        public string slot;
        public string flavor;
        public string gearType;
        public string affinity;
        public string statAffinity;
        public string constraints;
        public List<string> requirements;
        public string icon;
        [CanBeNull] public GemSockets gem_sockets;
        public bool traded;

        public Stats stats = new Stats();
        /// <summary>
        /// -1 marks an item without a level: MetLevelRequirement then imposes nothing and
        /// ItemServer omits the key.
        /// </summary>
        public int level = -1;
        public CombatAction combatAction = new CombatAction();

        /// <summary>
        /// After deserialization these hold defaults until FillEnums runs.
        /// </summary>
        [JsonIgnore] public ERarity eRarity;
        [JsonIgnore] public ESlot eSlot;
        [JsonIgnore] public EGearType eGearType;
        [JsonIgnore] public EAffinity eAffinity;

        /// <summary>
        /// Set by the download methods; texture is the slot-specific image and iconTexture the
        /// icon.
        /// </summary>
        [JsonIgnore] public Texture2D texture;
        [JsonIgnore] public Texture2D iconTexture;

        public void FillEnums()
        {
            eRarity = rarity.ToEnum<ERarity>();
            eSlot = slot.ToEnum<ESlot>();
            // The literal string "null" and the empty string count as absent and leave eGearType
            // at its previous value; rarity and slot get no such check.
            if (gearType != null && gearType != "null" && gearType != "")
            {
                eGearType = gearType.ToEnum<EGearType>();
            }

            if (affinity != null && affinity != "null" && affinity != "")
            {
                eAffinity = affinity.ToEnum<EAffinity>();
            }
        }

        public Stats GetTotalStats()
        {
            Stats stat = new Stats();
            stat.AddStatsAmount(stats);
            stat.AddStatsAmount(GetGemStats());
            return stat;
        }
        
        public Stats GetGemStats()
        {
            Stats stat = new Stats();
            // An item without gem sockets contributes the pair ("", 0).
            stat.AddStringToStats(gem_sockets?.GetStatValuePairFromGem() ?? ("", 0));
            return stat;
        }

        /// <summary>
        /// Icon paths end in "_ICON.png"; slot texture paths end in ".png" only.
        /// </summary>
        private static string _iconEnding = "_ICON";
        private static string _pngExtension = ".png";
        public void DownloadItemTextures(Action callback = null, bool onlyIcon = false, bool reDownload = false)
        {
            try
            {
                // The icon is always requested first, and the slot texture only from inside its
                // callback, so callback runs after both are stored.
                TryToGetTexture(AssetsConstants.Icon, ActualInternalNameForIcon() + _iconEnding, _pngExtension,
                    tex =>
                    {
                        iconTexture = tex;
                        if (onlyIcon)
                        {
                            // Early return
                            callback?.Invoke();
                        }
                        else
                        {
                            // eSlot is read as it stands, so FillEnums must already have run; any
                            // slot besides these three finishes with the icon alone.
                            switch (eSlot)
                            {
                                case ESlot.Dress:
                                    TryToGetTexture(AssetsConstants.Dress, internalName, _pngExtension, ntex =>
                                    {
                                        texture = ntex;
                                        callback?.Invoke();
                                    }, reDownload);
                                    break;
                                case ESlot.Main_Hand:
                                    TryToGetTexture(AssetsConstants.Weapon, internalName, _pngExtension, ntex =>
                                    {
                                        texture = ntex;
                                        callback?.Invoke();
                                    }, reDownload);
                                    break;
                                case ESlot.Helmet:
                                    TryToGetTexture(AssetsConstants.Helmet, internalName, _pngExtension, ntex =>
                                    {
                                        texture = ntex;
                                        callback?.Invoke();
                                    }, reDownload);
                                    break;
                                default:
                                    callback?.Invoke();
                                    break;
                            }
                        }
                    }, reDownload);
            }
            catch (Exception e)
            {
                // Catches exceptions thrown while this call runs, such as from
                // ActualInternalNameForIcon; the callback still fires so a caller chaining
                // downloads is not left waiting.
                callback?.Invoke();
                ServiceLocator.Get<LoggerService>().LogError(e.ToString());
            }
        }

        private string ActualInternalNameForIcon()
        {
            // FillEnums refreshes eRarity before it keys GemRarityMapping; a gem's icon name
            // becomes internalName, an underscore and the upper-cased mapped rarity.
            if (internalName.StartsWith("GEM_"))
            {
                FillEnums();
            }

            return internalName.StartsWith("GEM_")
                ? $"{internalName}_{GemStuff.GemRarityMapping[eRarity].ToUpper()}"
                : internalName;
        }

        /// <summary>
        /// Requests the icon only, with reDownload false and no try/catch; callback must not be
        /// null because it is invoked directly.
        /// </summary>
        public void DownloadItemIcon(Action callback)
        {
            TryToGetTexture(AssetsConstants.Icon, ActualInternalNameForIcon() + _iconEnding, _pngExtension, tex =>
            {
                iconTexture = tex;
                callback.Invoke();
            }, false);
        }

        private string IconNameGenerator()
        {
            // Builds from internalName directly, without the gem rarity suffix that
            // ActualInternalNameForIcon adds.
            return AssetsConstants.Icon + internalName + _iconEnding + _pngExtension;
        }

        /// <summary>
        /// Returns the slot texture path, when eSlot is Dress, Main_Hand or Helmet, followed by the
        /// icon path; relies on FillEnums having set eSlot.
        /// </summary>
        public List<string> GetAssetNames()
        {
            var list = new List<string>();
            switch (eSlot)
            {
                case ESlot.Dress:
                    list.Add(AssetsConstants.Dress + internalName + _pngExtension);
                    break;
                case ESlot.Main_Hand:
                    list.Add(AssetsConstants.Weapon + internalName + _pngExtension);
                    break;
                case ESlot.Helmet:
                    list.Add(AssetsConstants.Helmet + internalName + _pngExtension);
                    break;
            }

            list.Add(IconNameGenerator());
            return list;
        }

        private static void TryToGetTexture(string baseURL, string partURL, string type, Action<Texture2D> onDownloadFinish, bool reDownload = false)
        {
            if (string.IsNullOrEmpty(partURL))
            {
                // A few cases where backend sends no texture for the part of the char
                // and then the client gets stuck
                // That is for Hat and hair
                ServiceLocator.Get<PlayerData>().VoidSendDownloadRequest(AssetsConstants.Hair + "BALD.png",
                    onDownloadFinish, reDownload);
            }
            else
            {
                // Icon callers always append "_ICON", so only slot-texture requests with an empty
                // internalName reach the BALD.png branch above, which ignores baseURL and type.
                ServiceLocator.Get<PlayerData>().VoidSendDownloadRequest(baseURL + partURL + type, onDownloadFinish,
                    reDownload);
            }
        }
    
        public bool MetLevelRequirement(int raiderLevel)
        {
            // A zero, negative or -1 default level means no requirement.
            if(level <= 0)
            {
                return true;
            }

            // B = b/2 - root(b)
            // 10 = 5 - ~3
            // 20 = 10 - ~4
            // 30 = 15 - 5.4
            // 40 = 20 - 6.3
            var minLevelB = Math.Floor((double)level / 2 - Math.Sqrt(level));
            // The bound is floored, so a level 10 item needs raider level 1 (5 - 3.16 = 1.84) and
            // a level 40 item needs 13 (20 - 6.32 = 13.68).
            return raiderLevel >= minLevelB;
        }
        
        /// <summary>
        /// Overloads rather than overrides object.Equals, so List.Contains and dictionaries do not
        /// call it. It ignores name, stats, gem_sockets and traded, and throws if item is null.
        /// </summary>
        public bool Equals(Item item)
        {
            if (this.internalName != item.internalName ||
            this.level != item.level ||
            this.rarity != item.rarity ||
            this.category != item.category ||
            this.slot != item.slot ||
            this.gearType != item.gearType)
            {
                return false;
            }
            return true;
        }
        
        [Serializable]
        public class ItemServer
        {
            public string rarity;
            public string internalName;
            public string name;
            public string category;
            public string slot;
            public string constraints;
            public Stats.StatsItemServer stats;
            public string flavor;
            public string gearType;
            public string affinity;
            public int level;
            public string icon;
            public CombatAction combatAction;

            /// <summary>
            /// The new StatsItemServer wraps stats, while combatAction stays the same object as on
            /// the source item.
            /// </summary>
            public ItemServer([NotNull] Item item)
            {
                rarity = item.rarity;
                internalName = item.internalName;
                name = item.name;
                category = item.category;
                slot = item.slot;
                constraints = item.constraints;
                flavor = item.flavor;
                gearType = item.gearType;
                affinity = item.affinity;
                icon = item.icon;
                level = item.level;
                stats = new Stats.StatsItemServer(item.stats);
                combatAction = item.combatAction;
            }

            /// <summary>
            /// Newtonsoft.Json calls ShouldSerialize plus the exact member name, so these must
            /// match the lower-case field names; null or empty strings are left out.
            /// </summary>
            public bool ShouldSerializeslot()
            {
                return !string.IsNullOrEmpty(slot);
            }

            public bool ShouldSerializeconstraints()
            {
                return !string.IsNullOrEmpty(constraints);
            }

            public bool ShouldSerializestats()
            {
                return stats != null;
            }

            public bool ShouldSerializegearType()
            {
                return !string.IsNullOrEmpty(gearType);
            }

            public bool ShouldSerializeflavor()
            {
                return !string.IsNullOrEmpty(flavor);
            }

            public bool ShouldSerializeaffinity()
            {
                return !string.IsNullOrEmpty(affinity);
            }

            public bool ShouldSerializeicon()
            {
                return !string.IsNullOrEmpty(icon);
            }

            public bool ShouldSerializecombatAction()
            {
                // combatAction is written only when both type and name are present, where null,
                // empty and the string "null" all count as absent.
                return !(combatAction.type == null || combatAction.type == "null" || combatAction.type == "")
                       && !(combatAction.name == null || combatAction.name == "null" || combatAction.name == "");
            }

            public bool ShouldSerializelevel()
            {
                // -1 is the Item default, so an item without a level sends no level key.
                return level != -1;
            }
        }
    }
}
