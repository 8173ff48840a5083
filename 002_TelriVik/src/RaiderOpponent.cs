/*
 * Fills one opponent card from a LoadedRaider. It writes the name, level and first class into the
 * info text, passes the raider to the sprite manager, and binds the duel button to that raider.
 * The rewards text is built from fixed amounts with signed number formatting.
 */
using TelriVik.Data;
using TelriVik.GameServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RaiderOpponent : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI raiderInfoText;
    [SerializeField] private TextMeshProUGUI raiderRewardsText;
    [SerializeField] private Button duelButton;
    [SerializeField] private CharacterSpriteManager raiderSpriteManager;

    private void Start()
    {
        
    }

    public void InitializeRaiderOpponent(LoadedRaider loadedRaider)
    {
        // The text is written before the sprite is set, and both read the same LoadedRaider, so
        // the card shows one raider's data.
        SetRaiderInfoText(loadedRaider);
        raiderSpriteManager.SetCharacter(loadedRaider);

        // Cleared first so reinitialising the same card does not make one click trigger several
        // duel requests.
        duelButton.onClick.RemoveAllListeners();
        duelButton.onClick.AddListener(() => {
            RequestDuel(loadedRaider);
        });
    }

    private void RequestDuel(LoadedRaider loadedRaider)
    {
    }

    private void SetRaiderInfoText(LoadedRaider loadedRaider)
    {
        // If the class list is null or empty, an empty string takes the place of the class name.
        raiderInfoText.text = loadedRaider.raiderData.name + "\n\n +" +
            string.Format("{0}\n\n", loadedRaider.raiderData.level) +
            (loadedRaider.raiderData.classes != null && loadedRaider.raiderData.classes.Count > 0
                ? loadedRaider.raiderData.classes[0].type : "") + "\n\n" + "<sprite=0>" + "  " + "1,234";
    }

    private void SetRewardsText()
    {
        // In the custom format, the first section is used for positive values and the second for
        // negative ones, with grouping. For example, 696 gives "+696" and -1000 gives "-1,000".
        raiderRewardsText.text = string.Format("Win vs. Player: <sprite=0> {0:+0,0;-0,0}\n", 696) +
            string.Format("Win vs. CPU: <sprite=0> {0:+0,0;-0,0}\n", 420) +
            string.Format("Loss vs. Player: <sprite=0> {0:+0,0;-0,0}\n", -500) +
            string.Format("Loss vs. CPU: <sprite=0> {0:+0,0;-0,0}", -1000);
    }
}
