/*
 * Fills a raider row in a multi-select list and tints it green when the raider's token is in a
 * loaded party slot, yellow otherwise. Clicking flips the tint and forwards the token to
 * CallClick.
 */
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.UI;



public class MultiRaiderCellView : RaiderCellView
{
    [SerializeField] private MultiRaiderScrollController _scrollerController;

    public override void SetData(RaiderScrollerData data)
    {
        SetViewData(data);
        Image images = gameObject.GetComponent<Image>();

        // Listeners are cleared first because SetData can run again on the same cell, and each
        // call would otherwise add another handler.
        backer.onClick.RemoveAllListeners();
        backer.onClick.AddListener(() =>
        {
            images.color = images.color == Color.green ? Color.yellow : Color.green;
            CallClick(data.Raider.tokenId);
        });
        bool loaded = false;
        for (int i = 0; i < GameManager.PlayerRaiders.LoadedRaiders.Count; i++)
        {
            if (GameManager.PlayerRaiders.LoadedRaiders[i] != null && GameManager.PlayerRaiders.LoadedRaiders[i].raiderData.tokenId == data.Raider.tokenId)
            {
                loaded = true;
                break;
            }
        }
        Color color = loaded ? Color.green : Color.yellow;
        images.color = color;

        SetStar();
    }
}
