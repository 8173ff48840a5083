/*
 * Plain component holding a slot's image, button, inventory item and index, which defaults to -1.
 */
using TelriVik.Data;
using UnityEngine;
using UnityEngine.UI;

public class SlotItem : MonoBehaviour
{
    public bool hasItem = false;
    public InventoryItem item;
    public Image slotImage;
    public Button slotButton;

    public int itemIndex = -1;
}
