/*
 * Represents one slot row that holds an inventory index and a callback; pressing its button
 * reports that index to the callback and then destroys the row.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnsocketSlotItem : MonoBehaviour
{
    public TMP_Text ItemNameText;
    public TMP_Text ItemRarityText;
    public Image ItemImage;
    public TMP_Text GemNameText;
    public TMP_Text GemRarityText;
    public Image GemImage;

    [SerializeField]
    private Button _button;
    public int ItemInventoryIndex { get; set; }
    private Action<int> _buttonCallback;

    public void InitializeSlotItem(int index, Action<int> callBack)
    {
        _buttonCallback = callBack;
        ItemInventoryIndex = index;
    }
    
    public void OnSlotBUttonPress()
    {
        // InitializeSlotItem must run first, because until then _buttonCallback is null and
        // invoking it throws.
        _buttonCallback(ItemInventoryIndex);
        Destroy(gameObject);
    }
}
