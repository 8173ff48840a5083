/*
 * Loads the active raider's background texture and shows it as a UI sprite. The path comes from
 * the equipped Background item's internal name, or DEFAULT.png when nothing is equipped.
 * SetBackground receives the loaded texture as the loader's callback.
 */
using TelriVik.Core;
using TelriVik.GameConstants;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundManager : MonoBehaviour
{
    [SerializeField] private Image backgroundRenderer;

    public void SearchForBackground()
    {
        var background = GameManager.PlayerRaiders.ActiveRaider.GetEquippedItem(ESlot.Background);
        if (background != null)
        {
            ServiceLocator.Get<AssetsLoader>().GetAssetTexture(AssetsConstants.Background + background.internalName + ".png", SetBackground);
        }
        else
        {
            ServiceLocator.Get<AssetsLoader>().GetAssetTexture($"{AssetsConstants.Background}DEFAULT.png", SetBackground);
        }
        
    }

    public void SetBackground(Texture2D text)
    {
        backgroundRenderer.sprite = Sprite.Create(text, new Rect(0, 0, text.width, text.height), new Vector2(.5f,.5f), 32f);
    }
}
