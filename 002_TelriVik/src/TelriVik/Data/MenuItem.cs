/*
 * A Unity UI slot that shows one inventory item and equips or unequips it. SetItemButton paints
 * the rarity tint and icon, and for inventory slots also the equipped frame and gem socket.
 * Pointer enter and exit open and close the item tooltip through InventoryManager, which must be
 * assigned before any pointer or click event arrives. EquipOrUnequipItem refuses gems, guild
 * raiders, traded under-level items and class mismatches. Otherwise it toggles the equipped flag,
 * first freeing any other item in the same slot, and equips only after the item's textures have
 * downloaded.
 */
using System;
using System.Linq;
using TelriVik;
using TelriVik.Data;
using TelriVik.GameServices;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TelriVik.Data
{
    public class MenuItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        // For Blacksmith
        public Action DynamicClickHandler;
        /// <summary>
        /// Lets a slot that is not an inventory item still show tooltips, with the tooltip shifted
        /// 15 px left.
        /// </summary>
        public bool isForgingItem = false;
        /// <summary>
        /// Starts true and is overwritten on every SetItemButton call; it gates tooltips, the
        /// equipped frame and the gem socket.
        /// </summary>
        private bool isInventoryItem = true;
        public int itemInventoryIndex;
        public InventoryItem itemInventory;
        public ITooltipFacilitator InventoryManager;

        [SerializeField] public Image inventoryIcon;
        [SerializeField] private Image inventoryRarity;
        [SerializeField] private Image socketSlot;
        [FormerlySerializedAs("gemSprite")] [SerializeField] private Image gemImage;
        [FormerlySerializedAs("_placeholder")] [SerializeField] private Sprite placeholder;
        [SerializeField] private Transform itemInfoRefTrans;
        [SerializeField] private Transform itemInfoRefTransDown;
        [FormerlySerializedAs("EquipedSprite")] public Sprite EquippedSprite;
        [FormerlySerializedAs("UnequipedSprite")] public Sprite UnequippedSprite;


        public void OnPointerEnter(PointerEventData eventData)
        {
           MouseEnter(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            MouseExit();
        }

        public InventoryItem ItemInventory
        {
            get => itemInventory;
            set => itemInventory = value;
        }

        /// <summary>
        /// The rarity tint is applied even for non-inventory slots. With isInventory false, the
        /// frame sprite and the gem socket keep whatever they showed before.
        /// </summary>
        public void SetItemButton( bool isInventory = true)
        {
            isInventoryItem = isInventory;

            if (inventoryRarity != null)
            {
                inventoryRarity.color = ItemRarityColors.GetRarityColor(itemInventory.item);
            }
            
            // With no texture the previous icon sprite stays in place.
            if (itemInventory?.item?.iconTexture != null)
            {
                SetItemSprite(itemInventory.item.iconTexture);
            }
            
            if (isInventoryItem)
            {
                UpdateButton();
                SetGemSprite();

            }
        }

        /// <summary>
        /// Reverts the slot to the placeholder rarity tint, the placeholder icon and the unequipped
        /// frame.
        /// </summary>
        public void UnsetItemButton()
        {
            inventoryRarity.color = ItemRarityColors.itemRarityColors[ERarity.Placeholder];
            inventoryIcon.sprite = placeholder;
            GetComponent<Image>().sprite = UnequippedSprite;
        }

        private void SetItemSprite(Texture2D texture)
        {
            // Builds a new sprite covering the whole texture, centred pivot, 100 pixels per unit,
            // on each call.
            inventoryIcon.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(.5f, .5f), 100f);
        }
        
        private void SetGemSprite()
        {
            // Only the first socket is read; any other socket is ignored here.
            LeanItem gem = itemInventory?.item?.gem_sockets?.SOCKET_ONE;
            if (gem != null)
            {
                Rect rect = GetComponent<RectTransform>().rect;
                // The socket is sized to 40% of this button, e.g. a 100x80 button gives a 40x32
                // socket.
                socketSlot.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width*0.4f,rect.height*.4f);
                socketSlot.gameObject.SetActive(true);
                
                // The sprite key joins the internal name and the upper-cased rarity, e.g. name "X"
                // with rarity "rare" looks up "X_RARE".
                gemImage.sprite = GameManager.SpriteManager.GetSprite(gem.internalName + "_" + gem.rarity.ToUpper());
            }
            else
            {
                socketSlot.gameObject.SetActive(false);
            }
        }

        public void DynamicButtonClickHandler()
        {
            DynamicClickHandler?.Invoke();
        }

        public void EquipOrUnequipItem()
        {
            // Any internal name containing "GEM" (case-sensitive) makes the click do nothing.
            if(itemInventory.item.internalName.Contains("GEM")) {
                return;
            }
            
            LoadedRaider raiderActive = InventoryManager.GetMainMenuManager().currentRaider;

            //Cannot equip items while on a guild raider inside the HQ
            if (raiderActive.guildRaider)
            {
                GameManager.LogErrorManager.NotAllowedGuildMessage();
                return;
            }

            // Only traded items are blocked by the level check; an untraded item below its level
            // requirement passes.
            if (!itemInventory.item.MetLevelRequirement(raiderActive.raiderData.level) && itemInventory.item.traded)
            {
                GameManager.LogErrorManager.NotAllowedItemLevel();
                return;
            }
            
            //Cannot equip items on Characters with classes that the Item does not support
            if (itemInventory.item.requirements != null && itemInventory.item.requirements.Count > 0)
            {
                bool metRequirements = false;
                // Only the first class of ActiveRaider is compared, taken from GameManager rather
                // than raiderActive; with no class the value "none" matches a requirement of
                // "none".
                string value = GameManager.PlayerRaiders.ActiveRaider.raiderData.classes?.FirstOrDefault()?.type.ToLower() ?? "none";
                // Case-insensitive match; one matching requirement is enough, and a null or empty
                // list skips the class check entirely.
                for (int i = 0; i < itemInventory.item.requirements.Count; i++)
                {
                    if (value == ItemInventory.item.requirements[i].ToLower())
                    {
                        metRequirements = true;
                        break;
                    }
                }

                if (!metRequirements)
                {
                    GameManager.LogErrorManager.NotAllowedItemClass();
                    return;
                }
            }
            
            // Unequip path: the flag is cleared before the slot is emptied, then the preview and
            // tooltip are refreshed at the default position.
            if(itemInventory.equipped)
            {
                itemInventory.equipped = false;
                InventoryManager.UnequipItem(ItemInventory.item.eSlot);          
                InventoryManager.UpdateRaiderPreview();
                InventoryManager.OpenWindowItemInfo(itemInventory, default);
                return;
            }
            
            // The slot's current occupant is found by reference in the raider inventory and marked
            // unequipped. The lookup reads the slot entry, so it runs before UnequipItem for that
            // slot.
            if (InventoryManager.GetEquippedItems().ContainsKey(itemInventory.item.eSlot) && InventoryManager.GetEquippedItems()[itemInventory.item.eSlot] != null)
            {
                raiderActive.raiderData.inventory.Find(
                        x => InventoryManager.GetEquippedItems()[itemInventory.item.eSlot] == x)
                    .equipped = false;
                InventoryManager.UnequipItem(itemInventory.item.eSlot);
            }
            // The flag is set at once, but EquipItem, the preview and the tooltip run only in the
            // download callback, so they lag until the textures arrive.
            itemInventory.equipped = true;
            ItemInventory.DownloadItemTextures(() =>
            {
                InventoryManager.EquipItem(this);
                InventoryManager.UpdateRaiderPreview();
                InventoryManager.OpenWindowItemInfo(itemInventory, default);
            }, false);

        }

        /// <summary>
        /// Picks the frame sprite from the equipped flag alone.
        /// </summary>
        public void UpdateButton()
        {
            GetComponent<Image>().sprite = itemInventory.equipped ? EquippedSprite : UnequippedSprite;
        }

        private void MouseEnter(PointerEventData pointerEventData)
        {
            // Plain non-inventory slots get no tooltip at all.
            if (isInventoryItem || isForgingItem)
            {
                InventoryManager.getItemInfoShower().MouseEnterI();
                Vector2 position = pointerEventData.position;
                
                if (isForgingItem)
                {
                    position.x -= 15;
                }
                
                InventoryManager.OpenWindowItemInfo(itemInventory, position);
            }
        }

        private void MouseExit()
        {
            if (isInventoryItem || isForgingItem)
            {
                InventoryManager.getItemInfoShower().MouseExitI();
            }
        }
    }
}
