/*
 * Shows one gem stack as a scroller row and sends the stack's internal name and rarity back up
 * when its fuse button is pressed.
 */
using EnhancedUI.EnhancedScroller;
using Extensions;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FuseRow: EnhancedScrollerCellView
{
    public TMP_Text opportunityName;
    public Button button;
    public FuseButtonClickedDelegate CallRefreshOnParent;

    private string _internalName;
    private string _rarity;
    private string _originalRarity;
    private const int FuseMin = 3;
    private static readonly List<ERarity> AvailableUpgrades = new List<ERarity>{ERarity.Common, ERarity.Uncommon, ERarity.Rare};

    /// <summary>
    /// The tuple holds rarity text, internal name and count, in that order. The raw rarity is kept
    /// so a click sends it back unchanged, while the label shows the mapped display rarity.
    /// </summary>
    public void SetData((string, string, int) data) {
        _originalRarity = data.Item1;
        _internalName = data.Item2;
        string name = data.Item2.Replace("GEM_", "");
        name = name.FirstToUpperRestLower();
        ERarity rar = data.Item1.ToEnum<ERarity>();
        _rarity = GemStuff.GemRarityMapping[rar];
        opportunityName.text = $"{ _rarity.AddColor(ItemRarityColors.GetRarityColor(rar)) } {name} ({data.Item3})";
        // The button appears only for stacks of at least three that are Common, Uncommon or Rare,
        // so a stack of 2, or any Epic stack, has no fuse option.
        button.gameObject.SetActive(data.Item3 >= FuseMin && AvailableUpgrades.Contains(rar));
    }

    public void ActionClicked() {
        CallRefreshOnParent(_internalName, _originalRarity);
    }
}
