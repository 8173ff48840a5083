/*
 * Sets up a pooled talent or effect popup. It positions the popup, names the object after the
 * trigger and shows the looked-up talent name, yellow for instants and white otherwise. It then
 * sets the icon, shows both images and reveals the popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActivatedBattleImageText : ActivatedBattleUI
{
    [SerializeField] private Image activatedIcon;
    [SerializeField] private Image backgroundImage;
    public override void SetUpUI(string instantName, Sprite instantSprite, bool isInstant)
    {
        SetStartingPosition();
        this.name = instantName + " Activation Text (Talent)";
        // If the lookup returns null, the text is left empty.
        activatedText.text = Tooltips.GetTalentName(instantName) ?? "";
        activatedText.colorGradient = isInstant
            ? new VertexGradient(Color.yellow, Color.yellow, Color.yellow,
                Color.yellow)
            : new VertexGradient(Color.white, Color.white, Color.white,
                Color.white);

        activatedIcon.sprite = instantSprite;
        backgroundImage.gameObject.SetActive(true);
        activatedIcon.gameObject.SetActive(true);
        Reveal();
    }
}
