/*
 * Carries the data of one instance event: texts and music, combat background, dungeon and dialog
 * data, enemies, turn order, both parties, changes, floor and mob HP, loot, result, key
 * participants and choices. Most fields are readonly. party1 and party2 stay writable so
 * InstanceEventGetStateResponse can swap them and put the local raider's side first. ToString
 * builds a debug text, and GetOpponentView looks up one participant in party2.
 */
using System.Collections.Generic;
using TelriVik.GameConstants;
using Sirenix.OdinInspector;
using Newtonsoft.Json;
using UnityEngine;
using Server;

public class EventData
{
    public readonly string titleText, bodyText, musicCreditsText;
    public readonly string musicURL;
    public readonly string combatBackground;
    public readonly List<int> combatBackgroundDimensions;

    public readonly int finalFloor;
    public readonly string tilesetFilename;
    public readonly int tilesetEndIndex;

    public readonly List<string> dungeonDialog;
    public readonly List<string> beforeNextSceneDialog;
    public readonly string npcActorName;
    public readonly string npcActorDialog;

    public readonly EnemyData[] enemyData;

    public readonly List<Turn> turns;
    public List<ParticipantView> party1;
    public List<ParticipantView> party2;
    public readonly List<ChangeView> changes;

    public readonly int floor;
    public readonly int totalPoints;

    public readonly string mobName;
    public readonly float mobCurrHP;
    public readonly float mobMaxHP;

    public List<RaiderLootResult> loot;

    public readonly string result;
    public ParticipantView raiderData;
    public ParticipantView duelOpponent;
    public ParticipantView winnerData;
    public ParticipantView loserData;

    public readonly List<ChoiceTypeAndChange> choices;

    #region INTERNAL USE
    override public string ToString()
    {
        string log = "===========\n\n";
        if (changes != null)
        {
            foreach (var a in changes)
            {
                log += "\n" + a.ToString();
            }
        }
        log = "====";
        string turnStr = "\n";
        if (turns != null)
        {
            foreach (var a in turns)
            {
                turnStr += " " + a.ToString();
            }
        }
        turnStr = "====";
        // List fields such as dungeonDialog and loot are concatenated directly, so they show the
        // list type's name rather than their entries. raiderData and duelOpponent are read through
        // ?., so a null one adds nothing after its label.
        var obj = "titleText : " + titleText +
        "\n bodyText : " + bodyText +
        "\n musicCreditsText : " + musicCreditsText +
        "\n musicURL : " + musicURL +
        "\n finalFloor : " + finalFloor +
        "\n tilesetFilename : " + tilesetFilename +
        "\n tilesetEndIndex : " + tilesetEndIndex +
        "\n dungeonDialog : " + dungeonDialog +
        "\n beforeNextSceneDialog : " + beforeNextSceneDialog +
        "\n npcActorName : " + npcActorName +
        "\n npcActorDialog : " + npcActorDialog +
        "\n floor : " + floor +
        "\n totalPoints : " + totalPoints +
        "\n mobName : " + mobName +
        "\n mobCurrHP : " + mobCurrHP +
        "\n mobMaxHP : " + mobMaxHP +
        "\n loot : " + loot +
        "\n turns : " + turnStr +
        "\n result : " + result +
        "\n raiderData : " + raiderData?.name +
        "\n duelOpponent : " + duelOpponent?.name +
        "\n Changes : " + log;

        return obj;
    }

    /// <summary>
    /// Searches party2 linearly by combatId, and the first match wins. Once the duel parties have
    /// been reoriented, party2 is the side without the local raider. party2 must be non-null.
    /// </summary>
    public ParticipantView GetOpponentView(string combatID)
    {
        foreach (ParticipantView item in party2)
        {
            if (item.combatId.Equals(combatID))
            {
                return item;
            }
        }
        // An unknown id is logged as an error and null is returned, so callers must check the
        // result.
        Debug.LogError("Trying to get an inexistent opponent - " + combatID);
        return null;
    }
    #endregion
}
