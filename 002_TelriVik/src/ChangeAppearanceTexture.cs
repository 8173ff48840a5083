/*
 * Holds one appearance option's texture name and loaded texture, and forwards face or hair clicks
 * to AppearanceMenuManager. Both setters stop guild raiders with the not-allowed message before
 * the avatar is changed.
 */
using TelriVik.GameServices;
using UnityEngine;

public class ChangeAppearanceTexture : MonoBehaviour
{
    /// <summary>
    /// AppearanceMenuManager compares this name with the avatar's face or hair name to mark the
    /// option as selected.
    /// </summary>
    [Tooltip("Path for the texture file located.")]
    public string textureName;

    /// <summary>
    /// Texture associated to the button.
    /// </summary>
    public Texture2D texture;

    [Tooltip("Appearance menu manager that controls when something change in the UI.")]
    public AppearanceMenuManager appearanceMenuManager;

    public void SetFaceTexture()
    {
        if (GameManager.PlayerRaiders.ActiveRaider.guildRaider)
        {
            GameManager.LogErrorManager.NotAllowedGuildMessage();
            return;
        }
        appearanceMenuManager.ChangeFaceApearance(this);
    }

    public void SetHairTexture()
    {
        if (GameManager.PlayerRaiders.ActiveRaider.guildRaider)
        {
            GameManager.LogErrorManager.NotAllowedGuildMessage();
            return;
        }
        appearanceMenuManager.ChangeHairApearance(this);
    }
}
