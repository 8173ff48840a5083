/*
 * Holds the references a results screen needs: a loot item prefab and its parent, text fields, the
 * earned items, and a token id that starts at -1. EnableLootInfo shows the item-earned label.
 */
using TelriVik.Core;
using TelriVik.GameServices;
using TelriVik.Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ResultsInfoHandler : MonoBehaviour
{
    [Header("Dungeon")]
    public GameObject ItemObjectPrefab;
    public GameObject LootInfoParent;

    public TMP_Text RaiderNameText;
    public TMP_Text XPEarnedText;
    public TMP_Text ItemEarnedText;
    public TMP_Text RunsRemainingText;

    [HideInInspector] public List<Item> ItemsEarned;
    public int TokenID = -1; // Used to sync server tokenID used to get currencies in the PveManager.cs

    /// <summary>
    /// Declared virtual, so subclasses can replace or extend how loot info is revealed.
    /// </summary>
    public virtual void EnableLootInfo()
    {
        ItemEarnedText.gameObject.SetActive(true);
    }
}
