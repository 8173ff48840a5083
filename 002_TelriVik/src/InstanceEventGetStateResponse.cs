/*
 * Wraps the state of an instance event together with its EventData.
 * GetCorrectDuelEventParticipants reorders the two parties so that party1 holds the active raider.
 * UpdateRaiderParticipants keeps the first raider of each party, and GetAllParticipants joins both
 * parties for callers that need everyone.
 */
using System.Collections.Generic;
using System.Linq;
using TelriVik.GameConstants;
using Sirenix.OdinInspector;
using UnityEngine;

public class InstanceEventGetStateResponse
{
    public readonly string instanceType;
    public readonly string instanceDifficulty;
    public readonly bool instanceCompleted;
    public readonly string eventType;
    public readonly EventData eventData;

    public List<ParticipantView> raiderParticipants = new List<ParticipantView>();

    public static InstanceEventGetStateResponse GetCorrectDuelEventParticipants(InstanceEventGetStateResponse response)
    {
        // Both parties must be non-empty. Otherwise the response is returned unchanged.
        if (response.eventData.party1 != null && response.eventData.party1.Count > 0 && response.eventData.party2 != null && response.eventData.party2.Count > 0)
        {
            // The active raider is found by matching a participant's secret with the PlayerPrefs
            // entry "secret-" plus its tokenId. If party1 has no match, the two lists swap, even
            // when neither side matches. The same object is changed and returned.
            if (!response.eventData.party1.Any(participant => string.Equals(participant.secret, PlayerPrefs.GetString("secret-" + TelriVik.GameServices.GameManager.PlayerRaiders.ActiveRaider.raiderData.tokenId))))
            {
                List<ParticipantView> previousParty1 = response.eventData.party1;
                response.eventData.party1 = response.eventData.party2;
                response.eventData.party2 = previousParty1;
            }
        }

        return response;
    }

    override public string ToString()
    {

        string raidersStr = "";
        if (raiderParticipants != null && raiderParticipants.Count > 0)
        {
            foreach (ParticipantView item in raiderParticipants)
            {
                raidersStr += item.ToString();
                raidersStr += ",\n";
            }
        }

        var obj = "Instance Type : " + instanceType +
        "\n Event Type : " + eventType +
        "\n Instance Difficulty : " + instanceDifficulty +
        "\n Instance Completed : " + instanceCompleted +
        "\n Instance Raiders : " + raidersStr +
        "\n Event Data : \n" + eventData;


        return obj;
    }
    public void UpdateRaiderParticipants()
    {
        if (eventData == null)
        { return; }

        // Only participants whose type is "raider" count. A null or empty party gives an empty
        // list.
        List<ParticipantView> party1List = eventData.party1 != null && eventData.party1.Count > 0 ? eventData.party1.Where(participant => participant.type == "raider").ToList() : new List<ParticipantView>();
        List<ParticipantView> party2List = eventData.party2 != null && eventData.party2.Count > 0 ? eventData.party2.Where(participant => participant.type == "raider").ToList() : new List<ParticipantView>();
        raiderParticipants = new List<ParticipantView>();
        // At most two entries result: party1's first raider, then party2's. For example, parties
        // with raiders A, B and C, D give [A, C].
        if (party1List.Count > 0)
        {
            raiderParticipants.Add(party1List[0]);
        }
        if (party2List.Count > 0)
        {
            raiderParticipants.Add(party2List[0]);
        }
    }

    public List<ParticipantView> GetAllParticipants()
    {
        List<ParticipantView> participants = new List<ParticipantView>();
        // party1 comes first, then party2. eventData and both lists must be non-null, since
        // AddRange rejects null.
        participants.AddRange(eventData.party1);
        participants.AddRange(eventData.party2);

        return participants;
    }
}
