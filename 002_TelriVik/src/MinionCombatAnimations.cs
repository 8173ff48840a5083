/*
 * Builds a minion's sheet path from its sub-type and facing, so "Fire Imp" on the friendly side
 * gives MINION_FIRE_IMP_BACK.png, then runs the base idle download with 64×64 frames.
 */
using UnityEngine;

public class MinionCombatAnimations : CombatAnimations
{
    public override void SetUp(ParticipantView participant, bool friendly)
    {
        string parsedSubType = participant.subType.Replace(",", "").Replace(" ", "_").ToUpper();
        string finalLink = $"minions/sprite_sheets/MINION_{parsedSubType}_{(friendly ? "BACK" : "FRONT")}.png";

        _characterData = ScriptableObject.CreateInstance<CharacterCombatData>();
        _characterData.Fill(finalLink, new Vector2(64, 64));

        DownloadIdleAnimation(ProcessIdleAnimation);
    }
}
