/*
 * Sets up a pooled popup that shows a signed number. Gains are green and losses red, both fading
 * to yellow. The popup gets a random tilt and a shorter rise than image popups.
 */
using TMPro;
using UnityEngine;

public class ActivatedBattleText : ActivatedBattleUI
{
    public override void SetUpUI(int amount)
    {
        // Must be set before SetStartingPosition and before the later Move call, because both read
        // it to add random sideways offsets.
        isNumber = true;
        SetStartingPosition();
        SetRotation();
        this.name = $"Numerical Activation Text ({amount})";
        // Format "+0;-#" gives 5 as "+5" and -3 as "-3".
        activatedText.text = amount.ToString("+0;-#") ?? "";
        activatedText.outlineColor = new Color32(255, 255, 255, 255);
        activatedText.outlineWidth = 0.1f;
        activatedText.fontSize = 1f;
        activatedText.colorGradient = amount > 0
            ? new VertexGradient(Color.green, Color.green, Color.green,
                Color.yellow)

            : new VertexGradient(Color.red, Color.red, Color.red,
                Color.yellow);
        activationDistance = 1f;
        Reveal();
    }
}
