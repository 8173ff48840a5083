/*
 * Data shapes for duel and dungeon secrets, plus two UserAction types that describe a player's
 * combat choice and override ToString for logging. CombatAction describes one available action.
 * Its readonly fields are set only from outside the class, for example by a deserializer. Nullable
 * numbers let a missing cost, cooldown or amount differ from zero. CharacterClassAbility nests a
 * class talent with its rank and sub-talents.
 */
using System;
using System.Collections.Generic;

public class DuelSecret
{
    public string secret;
    public string playerSecret;
    public string code;
}

public class DungeonSecret
{
    public string secret;
    public string[] secrets;
}

public class CombatActionTypeAndTargets : UserAction
{
    public string type;
    public string actorId;
    public List<string> targetIds = new List<string>();

    public override string ToString()
    {
        // Logs only how many targets there are, not their ids.
        return "Type : " + type + "\n ActorId : " + actorId + "\n targetIds : " + targetIds.Count;
    }
} 
public class ChoiceTypeAndChange: UserAction
{
    public readonly ChoiceType type;
    public readonly float statMultiplier;
    public readonly float staticChange;

    public override string ToString()
    {
        // The null-conditional keeps a missing type from throwing, and it prints as empty.
        return " Type : " + type?.ToString()+ " statMultiplier : " + statMultiplier+ " staticChange : " + staticChange;
    }
}
[Serializable]
public class CombatAction
{
    /// <summary>
    /// Defaults to the literal text "null", not a null reference.
    /// </summary>
    public readonly string name = "null";
    public string type = "null";
    public readonly long usesPerInstance;
    public readonly int rank;
    public readonly PrimaryTargetTypeAndScope targetTypeAndScope;
    /// <summary>
    /// Null here means the value was not given, unlike an explicit cost of 0.
    /// </summary>
    public readonly int? energyCost;
    public readonly int? cooldown;
    public readonly int? cooldownRemaining;
    public readonly CharacterClassAbility classTalent;
    public readonly int? amount;
    public readonly bool? interactableUI;

    public class CharacterClassAbility
    {
        public readonly string id;
        public readonly long rank;
        public readonly CharacterClassTalent[] subTalents;
    }
}
