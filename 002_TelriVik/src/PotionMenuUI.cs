/*
 * Holds a potion slot's references: the potion, inventory manager, two images and an amount label;
 * its pointer enter and exit handlers do nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PotionMenuUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public Potion currentPotion;

    public InventoryMenuManager InventoryManager;

    public Image iconImage;

    public Image potionImage;

    public TMP_Text textAmount;

    public void OnPointerEnter(PointerEventData eventData) {
    }

    public void OnPointerExit(PointerEventData eventData) {
    }
}
