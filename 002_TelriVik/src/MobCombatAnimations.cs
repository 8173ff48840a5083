using UnityEngine;

public class MobCombatAnimations : CombatAnimations
{
    public override void SetUp(ParticipantView participant, bool friendly)
    {
        string parsedSubType = participant.subType.Replace(",", "").Replace(" ", "_").ToUpper();
        // The mob path also carries the image id, for example MOB_BAT_3_IDLE.png for subtype "bat"
        // and image id 3.
        string finalLink = $"mobs/sprite_sheets/idle/MOB_{parsedSubType}_{participant.imageId}_IDLE.png";

        _characterData = ScriptableObject.CreateInstance<CharacterCombatData>();
        _characterData.Fill(finalLink, new Vector2(64, 64));

        DownloadIdleAnimation(ProcessIdleAnimation);
    }
}
