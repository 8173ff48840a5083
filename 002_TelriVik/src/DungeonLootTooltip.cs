/*
 * Shows a popup panel that lists a dungeon's loot as a grid of DungeonLootCard instances. SetUp
 * stores the list and sizes the background to the item count; a null list is logged and not
 * stored. ToggleLootTooltip reads that list, so SetUp has to run before the first toggle. Cards
 * are created once, on the first toggle, and later toggles only show or hide the panel.
 */
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.UI;

public class DungeonLootTooltip : MonoBehaviour
{
    [SerializeField] private GameObject _dungeonLootPrefab;
    [SerializeField] private GameObject _tooltipPanel;
    [SerializeField] private RectTransform _backgroundRect;
    [SerializeField] private RectTransform _maskRect;
    [SerializeField] private GridLayoutGroup _gridLayoutGroup;
    [SerializeField] private RectTransform _contentTransform;
    private List<Item> _dungeonLoot;
    /// <summary>
    /// Stays true until the first toggle, so cards are instantiated only once and reopening the
    /// panel does not add duplicates.
    /// </summary>
    private bool _firstTimeOpening;
    
    void Awake()
    {
        _tooltipPanel.SetActive(false);
        _firstTimeOpening = true;
    }

    public void SetUp(List<Item> dungeonLoot)
    {
        if (dungeonLoot == null)
        {
            ServiceLocator.Get<LoggerService>().LogError("Dungeon loot is null");
            return;
        }

        _dungeonLoot = dungeonLoot;
        AdjustSize();
    }

    public void ToggleLootTooltip()
    {
        // Visibility flips first, so on the first call the panel opens and is then filled with
        // cards.
        _tooltipPanel.SetActive(!_tooltipPanel.activeSelf);
        if (_firstTimeOpening)
        {
            _firstTimeOpening = false;
            foreach (var item in _dungeonLoot)
            {
                GameObject loot = Instantiate(_dungeonLootPrefab, _contentTransform);
                var lootCard = loot.GetComponent<DungeonLootCard>();
                lootCard.SetUp(item);
            }
        }
    }

    /// <summary>
    /// The size fits at most three columns and two rows. With cellSize (100,120), spacing (5,5) and
    /// 5 items, the width is 20+300+10=330 and the height is 20+240+5=265. With 7 items the width
    /// gets 15 more, giving 345.
    /// </summary>
    private void AdjustSize()
    {
        int marginX = 10;
        int marginY = 10;
        float rectWidth = marginX * 2 + _gridLayoutGroup.cellSize.x * Mathf.Min(3, _dungeonLoot.Count) +
                          _gridLayoutGroup.spacing.x * Mathf.Min(2, _dungeonLoot.Count - 1);
        // if scrollable then width+=15; (add space for scroll bar)
        if (_dungeonLoot.Count > 6)
            rectWidth += 15;

        // Stretches the mask over its whole parent, so it follows the background size set below.
        _maskRect.anchorMin = new Vector2(0, 0);
        _maskRect.anchorMax = new Vector2(1, 1);
        float rectHeight = _dungeonLoot.Count > 3
            ? marginY * 2 + _gridLayoutGroup.cellSize.y * 2 + _gridLayoutGroup.spacing.y
            : marginY * 2 + _gridLayoutGroup.cellSize.y;
        
        _backgroundRect.sizeDelta = new Vector2(rectWidth, rectHeight);
    }

    //attach this to ItemPanel bacground image
    //to prevent raycast target in scroll rect propagation
    public void BlockRaycastPropagation() { }
}
