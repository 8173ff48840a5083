/*
 * Fills one scroller row with a raider's name, level and first class, remaining runs and token id,
 * and colors it green for the active raider or yellow otherwise. Clicks and favorite toggles go
 * out through delegates the owner must assign. CallClick gets the token id, CallStar supplies the
 * star sprite for a favorite state, and CallFavUpdate receives the new state.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using TelriVik.GameServices;
using TelriVik.Core;

using Sirenix.Utilities;
using System.Linq;
using TelriVik.Data;
using TMPro;

public class RaiderCellView : EnhancedScrollerCellView
{
    [SerializeField]
    private TMP_Text itemName;
    [SerializeField]
    private TMP_Text levelAndClass;
    [SerializeField]
    private TMP_Text runsRemaining;
    [SerializeField]
    private TMP_Text tokenId;
    public RaiderClickedDelegate CallClick;
    public RefreshDelegate CallRefresh;
    public StarDelegate CallStar;
    public FavoriteUpdateDelegate CallFavUpdate;

    [SerializeField] protected Button backer;

    [SerializeField] private Image star;

    protected bool isFavorited = false;
    protected int _dataIndex;
    protected int _tokenId;

    // Set data for this cell view
    public virtual void SetData(RaiderScrollerData data)
    {
        SetViewData(data);

        
        Image images = gameObject.GetComponent<Image>();
        // Old listeners are removed because the cell may be reused for another raider. The new
        // listener marks this row green and reports the token id.
        backer.onClick.RemoveAllListeners();
        backer.onClick.AddListener(() =>
        {
            images.color = Color.green;
            CallClick(data.Raider.tokenId);
        });

        if (GameManager.PlayerRaiders.ActiveRaider?.raiderData.tokenId == data.Raider.tokenId)
        {
            images.color = Color.green;
        }
        else
        {
            images.color = Color.yellow;
        }

        SetStar();
    }

    protected void SetViewData(RaiderScrollerData data)
    {

        _tokenId = data.Raider.tokenId;
        _dataIndex = data.DataIndex;
        itemName.text = data.Raider.name;
        // A level 3 raider with no classes reads "Level: 3 - No Class Yet"; otherwise only the
        // first class is shown, title-cased.
        levelAndClass.text = "Level: " + data.Raider.level + " - " + (data.Raider.classes.Count == 0 ? "No Class Yet" : data.Raider.classes[0].type.ToTitleCase());
        runsRemaining.text = data.Raider.raidsRemaining + " runs left";
        tokenId.text = "ID #" + data.Raider.tokenId;
        // Favorites holds token ids as strings, so the int id is converted before the lookup.
        isFavorited = ServiceLocator.Get<PlayerData>().Favorites.Contains(data.Raider.tokenId.ToString());
        Debug.Log("Favs" + string.Join(",", ServiceLocator.Get<PlayerData>().Favorites.ToList()) + $"I'm {data.Raider.tokenId} and im {isFavorited}");

    }

    protected void SetStar()
    {
        star.sprite = CallStar(isFavorited);
    }

    /// <summary>
    /// Flips the local flag, redraws the star, then reports the new state with the token id stored
    /// by SetViewData.
    /// </summary>
    public void StarClick()
    {
        isFavorited = !isFavorited;
        SetStar();
        CallFavUpdate(_tokenId, isFavorited);
    }
}
