/*
 * Fills a raider's equipment preview. For each of nine slot parents it shows or hides a
 * rarity-tinted backing image, loads the item into the slot's EquipedItem child, and keeps an
 * optional tooltip manager's item in step. It then sets the name and level texts and asks an
 * optional BackgroundManager to refresh. Each slot parent's first child is the tinted backing and
 * its second holds EquipedItem, so the hierarchy must keep that order. The four Go methods each
 * push the active raider's data to the backend as indented JSON keyed by its token id, then switch
 * scene; trading and socketing also hand that token id to TradeManager first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TelriVik.Core;
using TelriVik;
using TelriVik.Data;
using TelriVik.GameServices;
using Newtonsoft.Json;

public class RaiderEquipedItemsPreview : MonoBehaviour
{
    /// <summary>
    /// Name label. Its presence also decides whether the level label is written, since both are set
    /// in one branch guarded only by this field.
    /// </summary>
    public TMP_Text raiderName;
    public TMP_Text raiderlevel;

    /// <summary>
    /// Each parent below needs at least two children (tinted backing first, EquipedItem second) and
    /// may carry an EquipedItemTooltipManager on itself.
    /// </summary>
    [Header("EquipedItems")]
    public Transform weaponEquipedParent;
    public Transform ringEquipedParent;
    public Transform necklaceEquipedParent;
    public Transform knickknackEquipedParent;
    public Transform armorEquipedParent;
    public Transform shieldEquipedParent;
    public Transform helmetEquipedParent;
    public Transform bootEquipedParent;
    public Transform beltEquipedParent;

    /// <summary>
    /// Optional. When left unassigned, the background refresh at the end of UpdateEquipedItems is
    /// skipped.
    /// </summary>
    public BackgroundManager BackgroundManager;

    /// <summary>
    /// Handles all nine slots on every call with one pattern, so an item shown earlier is either
    /// replaced or has its backing hidden. The has* flags pick the branch, and GetEquippedItem
    /// supplies the item for the matching ESlot. The raider must not be null, and each slot parent
    /// must keep both children, or the GetChild calls throw.
    /// </summary>
    public void UpdateEquipedItems(LoadedRaider currentRaider)
    {
        // Main-hand slot. Both children are activated before loading, so a slot hidden on an
        // earlier call becomes visible again.
        if (currentRaider.hasWeapon)
        {
            weaponEquipedParent.GetChild(0).gameObject.SetActive(true);
            weaponEquipedParent.GetChild(1).gameObject.SetActive(true);
            Item weaponToLoad = currentRaider.GetEquippedItem(ESlot.Main_Hand);
            // The backing tint comes from the item's rarity through ItemRarityColors; the same
            // item object then goes to both the EquipedItem child and the tooltip.
            weaponEquipedParent.GetChild(0).GetComponent<Image>().color = ItemRarityColors.GetRarityColor(weaponToLoad);
            weaponEquipedParent.GetChild(1).GetComponent<EquipedItem>().LoadItem(weaponToLoad);
            // The tooltip manager is optional per slot; each access repeats the GetComponent
            // lookup on the parent.
            if (weaponEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                weaponEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = weaponToLoad; 
            }

        }
        else
        {
            // Empty slot: only the backing child is hidden. The EquipedItem child is neither
            // deactivated nor reloaded here. A present tooltip manager has its item set to null
            // and switches to its default icon.
            weaponEquipedParent.GetChild(0).gameObject.SetActive(false);
            if (weaponEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                weaponEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = null;
                weaponEquipedParent.GetComponent<EquipedItemTooltipManager>().UseDefaultIcon();
            }
        }

        // The armor parent shows the ESlot.Dress item when hasDress is set. Here the tooltip
        // receives the item before LoadItem runs, the reverse of the weapon order.
        if (currentRaider.hasDress)
        {
            armorEquipedParent.GetChild(0).gameObject.SetActive(true);
            armorEquipedParent.GetChild(1).gameObject.SetActive(true);
            Item armorToLoad = currentRaider.GetEquippedItem(ESlot.Dress);
            armorEquipedParent.GetChild(0).GetComponent<Image>().color = ItemRarityColors.GetRarityColor(armorToLoad);
            if (armorEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                armorEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = armorToLoad;
            }
            armorEquipedParent.GetChild(1).GetComponent<EquipedItem>().LoadItem(armorToLoad);
        }
        else
        {
            // Same empty-slot handling as the weapon, except the tooltip is reset before the
            // backing is hidden.
            if (armorEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                armorEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = null;
                armorEquipedParent.GetComponent<EquipedItemTooltipManager>().UseDefaultIcon();
            }
            armorEquipedParent.GetChild(0).gameObject.SetActive(false);
        }


        // The ring parent maps to hasRing and ESlot.Finger.
        if (currentRaider.hasRing)
        {
            ringEquipedParent.GetChild(0).gameObject.SetActive(true);
            ringEquipedParent.GetChild(1).gameObject.SetActive(true);
            Item ringToLoad = currentRaider.GetEquippedItem(ESlot.Finger);
            ringEquipedParent.GetChild(0).GetComponent<Image>().color = ItemRarityColors.GetRarityColor(ringToLoad);
            if (ringEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                ringEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = ringToLoad;
            }
            ringEquipedParent.GetChild(1).GetComponent<EquipedItem>().LoadItem(ringToLoad);
        }
        else
        {
            if (ringEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                ringEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = null;
                ringEquipedParent.GetComponent<EquipedItemTooltipManager>().UseDefaultIcon();
            }
            ringEquipedParent.GetChild(0).gameObject.SetActive(false);
        }
        

        // The boot parent maps to hasBoots and ESlot.Boots.
        if (currentRaider.hasBoots)
        {
            bootEquipedParent.GetChild(0).gameObject.SetActive(true);
            bootEquipedParent.GetChild(1).gameObject.SetActive(true);
            Item bootsToLoad = currentRaider.GetEquippedItem(ESlot.Boots);
            bootEquipedParent.GetChild(0).GetComponent<Image>().color = ItemRarityColors.GetRarityColor(bootsToLoad);
            if (bootEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                bootEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = bootsToLoad;
            }
            bootEquipedParent.GetChild(1).GetComponent<EquipedItem>().LoadItem(bootsToLoad);
        }
        else
        {
            if (bootEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                bootEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = null;
                bootEquipedParent.GetComponent<EquipedItemTooltipManager>().UseDefaultIcon();
            }
            bootEquipedParent.GetChild(0).gameObject.SetActive(false);
        }
        

        // The belt parent maps to hasBelt and ESlot.Belt.
        if (currentRaider.hasBelt)
        {
            beltEquipedParent.GetChild(0).gameObject.SetActive(true);
            beltEquipedParent.GetChild(1).gameObject.SetActive(true);
            Item beltToLoad = currentRaider.GetEquippedItem(ESlot.Belt);
            beltEquipedParent.GetChild(0).GetComponent<Image>().color = ItemRarityColors.GetRarityColor(beltToLoad);
            if (beltEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                beltEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = beltToLoad;
            }
            beltEquipedParent.GetChild(1).GetComponent<EquipedItem>().LoadItem(beltToLoad);
        }
        else
        {
            if (beltEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                beltEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = null;
                beltEquipedParent.GetComponent<EquipedItemTooltipManager>().UseDefaultIcon();
            }
            beltEquipedParent.GetChild(0).gameObject.SetActive(false);
        }



        // The necklace parent is driven by hasNeck and reads ESlot.Neck.
        if (currentRaider.hasNeck)
        {
            necklaceEquipedParent.GetChild(0).gameObject.SetActive(true);
            necklaceEquipedParent.GetChild(1).gameObject.SetActive(true);
            Item necklaceToLoad = currentRaider.GetEquippedItem(ESlot.Neck);
            necklaceEquipedParent.GetChild(0).GetComponent<Image>().color = ItemRarityColors.GetRarityColor(necklaceToLoad);
            if (necklaceEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                necklaceEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = necklaceToLoad;
            }
            necklaceEquipedParent.GetChild(1).GetComponent<EquipedItem>().LoadItem(necklaceToLoad);
        }
        else
        {
            if (necklaceEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                necklaceEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = null;
                necklaceEquipedParent.GetComponent<EquipedItemTooltipManager>().UseDefaultIcon();
            }
            necklaceEquipedParent.GetChild(0).gameObject.SetActive(false);
        }



        // The knickknack parent maps to hasKnickKnack and ESlot.KnickKnack.
        if (currentRaider.hasKnickKnack)
        {
            knickknackEquipedParent.GetChild(0).gameObject.SetActive(true);
            knickknackEquipedParent.GetChild(1).gameObject.SetActive(true);
            Item knickknackToLoad = currentRaider.GetEquippedItem(ESlot.KnickKnack);
            knickknackEquipedParent.GetChild(0).GetComponent<Image>().color = ItemRarityColors.GetRarityColor(knickknackToLoad);
            if (knickknackEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                knickknackEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = knickknackToLoad;
            }
            knickknackEquipedParent.GetChild(1).GetComponent<EquipedItem>().LoadItem(knickknackToLoad);
        }
        else
        {
            if (knickknackEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                knickknackEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = null;
                knickknackEquipedParent.GetComponent<EquipedItemTooltipManager>().UseDefaultIcon();
            }
            knickknackEquipedParent.GetChild(0).gameObject.SetActive(false);
        }


        // The shield parent shows whatever item sits in ESlot.Off_Hand whenever hasOffHand is set.
        if (currentRaider.hasOffHand)
        {
            shieldEquipedParent.GetChild(0).gameObject.SetActive(true);
            shieldEquipedParent.GetChild(1).gameObject.SetActive(true);
            Item shieldToLoad = currentRaider.GetEquippedItem(ESlot.Off_Hand);
            shieldEquipedParent.GetChild(0).GetComponent<Image>().color = ItemRarityColors.GetRarityColor(shieldToLoad);
            if (shieldEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                shieldEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = shieldToLoad;
            }
            shieldEquipedParent.GetChild(1).GetComponent<EquipedItem>().LoadItem(shieldToLoad);
        }
        else
        {
            if (shieldEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                shieldEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = null;
                shieldEquipedParent.GetComponent<EquipedItemTooltipManager>().UseDefaultIcon();
            }
            shieldEquipedParent.GetChild(0).gameObject.SetActive(false);
        }


        // The helmet parent maps to hasHelmet and ESlot.Helmet; it is the last of the nine slots.
        if (currentRaider.hasHelmet)
        {
            helmetEquipedParent.GetChild(0).gameObject.SetActive(true);
            helmetEquipedParent.GetChild(1).gameObject.SetActive(true);
            Item helmetToLoad = currentRaider.GetEquippedItem(ESlot.Helmet);
            helmetEquipedParent.GetChild(0).GetComponent<Image>().color = ItemRarityColors.GetRarityColor(helmetToLoad);
            if (helmetEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                helmetEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = helmetToLoad;
            }
            helmetEquipedParent.GetChild(1).GetComponent<EquipedItem>().LoadItem(helmetToLoad);
        }
        else
        {
            if (helmetEquipedParent.GetComponent<EquipedItemTooltipManager>() != null)
            {
                helmetEquipedParent.GetComponent<EquipedItemTooltipManager>().equipedItem = null;
                helmetEquipedParent.GetComponent<EquipedItemTooltipManager>().UseDefaultIcon();
            }
            helmetEquipedParent.GetChild(0).gameObject.SetActive(false);
        }


        // raiderlevel is written in the same branch without its own check, so it must be assigned
        // whenever raiderName is. A level of 7 renders as "Lvl: 7".
        if (raiderName != null)
        {
            raiderName.SetText(currentRaider.raiderData.name);
            raiderlevel.SetText($"Lvl: {currentRaider.raiderData.level}");
        }

        // Runs only after every slot has been filled.
        if(BackgroundManager != null)
        {
            BackgroundManager.SearchForBackground();
        }
        
    }

    /// <summary>
    /// Builds a RaiderToSend from the active raider's data, serializes it with Newtonsoft indented
    /// formatting, sends it to BackendService keyed by the token id as a string, then requests the
    /// Forge scene in the same call. GameManager.PlayerRaiders.ActiveRaider must be set, or the
    /// first line throws.
    /// </summary>
    public void GoForging()
    {
        LoadedRaider.RaiderToSend raiderToSend = new(GameManager.PlayerRaiders.ActiveRaider.raiderData);
        ServiceLocator.Get<BackendService>().UpdateRaiderData(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), JsonConvert.SerializeObject(raiderToSend, Formatting.Indented));
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.Forge);
    }
    /// <summary>
    /// Same save step as forging, then requests the Laz scene.
    /// </summary>
    public void GoSelling()
    {
        LoadedRaider.RaiderToSend raiderToSend = new(GameManager.PlayerRaiders.ActiveRaider.raiderData);
        ServiceLocator.Get<BackendService>().UpdateRaiderData(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), JsonConvert.SerializeObject(raiderToSend, Formatting.Indented));
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.Laz);
    }
    /// <summary>
    /// Same save step, then stores the raider's token id in TradeManager.raiderIdToLoadOnStart
    /// before requesting the TradeCreation scene, so the value is already set when the transition
    /// is asked for.
    /// </summary>
    public void GoTrading()
    {
        LoadedRaider.RaiderToSend raiderToSend = new(GameManager.PlayerRaiders.ActiveRaider.raiderData);
        ServiceLocator.Get<BackendService>().UpdateRaiderData(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), JsonConvert.SerializeObject(raiderToSend, Formatting.Indented));
        GameManager.TradeManager.raiderIdToLoadOnStart = GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId;
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.TradeCreation);
    }
    /// <summary>
    /// Identical to trading, including the TradeManager token id, but the target is the Socketing
    /// scene.
    /// </summary>
    public void GoSocketing()
    {
        LoadedRaider.RaiderToSend raiderToSend = new(GameManager.PlayerRaiders.ActiveRaider.raiderData);
        ServiceLocator.Get<BackendService>().UpdateRaiderData(GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString(), JsonConvert.SerializeObject(raiderToSend, Formatting.Indented));
        GameManager.TradeManager.raiderIdToLoadOnStart = GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId;
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.Socketing);
    }
}
