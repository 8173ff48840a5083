using System.Linq;
using TelriVik.GameServices;
using UnityEngine;

public class MonsterCombatAnimations : CombatAnimations
{
    public override void SetUp(ParticipantView participant, bool friendly)
    {
        // Frame size and sheet path come from the dungeon enemy data matched by name; the first
        // match wins.
        var data = GameManager.Dungeon.CurrentResponse.eventData.enemyData
            .Where(d => d.name.Equals(participant.name)).ToArray();
        // With no match no data is filled and no download starts, so Processed stays false.
        if (data.Length == 0)
        {
            Debug.Log("MonsterCombatAnimation set up error");
            return;
        }
        _characterData = ScriptableObject.CreateInstance<CharacterCombatData>();
        _characterData.Fill(data[0].url, new Vector2(data[0].xFrame, data[0].yFrame));

        DownloadIdleAnimation(ProcessIdleAnimation);
    }
}
