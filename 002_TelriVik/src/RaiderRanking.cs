/*
 * Writes one leaderboard row: the rank label, name, level, class and reputation text. It also
 * tints the rank label for the top three places.
 */
using Extensions;
using TMPro;
using UnityEngine;

public class RaiderRanking : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI raiderRankingText;
    [SerializeField] private TextMeshProUGUI raiderInfoText;
    [SerializeField] private TextMeshProUGUI raiderReputationText;

    public void SetRaiderInfoText(string raiderName, int raiderLevel, string raiderClass, int raiderReputation, int ranking)
    {
        raiderRankingText.text = "Rank #" + ranking;
        raiderInfoText.text = raiderName + "\n\n" +
            string.Format("Level {0}\n\n", raiderLevel) +
            raiderClass.FirstToUpper();
        // N0 groups thousands and drops decimals, using the current culture. For example, 12345
        // becomes "12,345" in English cultures.
        raiderReputationText.text = string.Format("Rep: {0:N0}", raiderReputation);

        // Ranks other than 1 to 3 keep whatever colour the label already had.
        raiderRankingText.color = ranking switch
        {
            1 => new Color32(244, 187, 68, 255),
            2 => new Color32(220, 220, 220, 255),
            3 => new Color32(162, 108, 52, 255),
            _ => raiderRankingText.color,
        };
    }
}
