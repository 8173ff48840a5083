using TelriVik.GameServices;
using TelriVik.Data;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Applies a raider's appearance to the sprite manager and shows the dress and weapon layers only
/// when the raider has them.
/// </summary>
public class RaiderSpriteLoader : MonoBehaviour
{
    public LoadedRaider currentRaider;
    //Current raider's dress from backend request
    public CharacterSpriteManager spriteManager;
    //reference to sprite loader
    [SerializeField]
    private Image bg;
    [SerializeField]
    private Image weapon;
    [SerializeField]
    private Image dress;
    //image of main raider sprite from the canvas
    private void OnEnable()
    {
        // Skips the update while no raider has been assigned, because UpdateRaiderImg would
        // dereference it.
        if (currentRaider != null)
        {
            UpdateRaiderImg(null);
        }
    }
    //If the current raider isn't null, then update raider img
    private void UpdateRaiderImg(LoadedRaider raider = null)
    {
        //if the raider being sent through =s null
        //then use the currentRaider.

        if (raider == null)
        {
            //sets the character with choose raider menu
            spriteManager.SetCharacter(currentRaider);
            //so, raider only has dress if it has dress=true
            dress.enabled = currentRaider.hasDress;
            weapon.enabled = currentRaider.hasWeapon;
            return;
        }
        // When an explicit raider is passed, it takes priority over currentRaider.
        spriteManager.SetCharacter(raider); //sets the character in the ranked pvp menu
        dress.enabled = raider.hasDress;
        weapon.enabled = raider.hasWeapon;
    }
    // creation of the sprite module

    private static Sprite TexToSp(Texture2D texture)
    {
        Rect rec = new Rect(0, 0, texture.width, texture.height);
        // Pivot at the centre, with the sprite covering the whole texture.
        return Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f));
    }

    private void SetBG(Texture2D texture)
    {
        bg.sprite = TexToSp(texture);
    }
}
