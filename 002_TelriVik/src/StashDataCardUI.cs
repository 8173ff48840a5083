/*
 * Shows one stash item's price for a chosen quantity and sends purchases. A dropdown index goes
 * through CheckPrice to UpdatePrices, which stores the quantity in count and the total in
 * _currentPrice. Purchase sends those stored values.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StashDataCardUI : MonoBehaviour
{
    public TMP_Text NameText;
    public TMP_Text AmountText;
    public TMP_Text PriceText;
    public string InternalName;
    public StashManager StashManager;
    private int _currentPrice;
    public int count = 1;
    [SerializeField] private TMP_Dropdown _amountDropDown;

    private void OnEnable()
    {
        if(_amountDropDown != null)
        {
            // Refreshes the shown price from the dropdown's current index whenever the card is
            // enabled.
            CheckPrice(_amountDropDown.value);
        }
    }

    public void UpdatePrices( int newPrice )
    {
        int offeredPrice = 0;
        // The price arrives as a string, and int.Parse throws if it is not numeric.
        int currentPrice = int.Parse(this.StashManager.CheckPrice(InternalName));

        // Index 0, 1, 2 and 3 buy 1, 5, 10 and 20 items, and any other index buys 1; for example,
        // a unit price of 12 at index 2 gives 120.
        switch(newPrice)
        {
            case 0:
                offeredPrice = currentPrice;
                count = 1;
                break;

            case 1:
                offeredPrice = (currentPrice * 5);
                count = 5;
                break;

            case 2:
                offeredPrice = (currentPrice * 10);
                count = 10;
                break;

            case 3:
                offeredPrice = (currentPrice * 20);
                count = 20;
                break;

            default:
                offeredPrice = currentPrice;
                count = 1;
                break;
        }

        this._currentPrice = offeredPrice;
    }

    public void CheckPrice( int newPrice )
    {
        UpdatePrices(newPrice);
        PriceText.text = _currentPrice.ToString();  
    }

    public void Purchase()
    {
        // Uses the last computed values; before any CheckPrice call, the price is 0 and the count
        // is 1.
        StashManager.SendSpendToServer(InternalName, count, _currentPrice);
    }

    public void OpenBuyWebsite()
    {
        Application.OpenURL(TelriVik.GameConstants.AssetsConstants.BalancePurchasePage);
    }
}
