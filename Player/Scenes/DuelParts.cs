using TelriVik.Data;
using TMPro;
using UnityEngine;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// Adventures menu part: the private duel rooms (DuelsCanvas). Creating a room shows its code (with a copy button and
    /// the three-minute countdown of the wait for an opponent); joining takes a code typed or pasted.
    /// </summary>
    public static class DuelParts
    {
        public static void Add(MissionsManager missions, Transform parent)
        {
            var duels = Child<DuelsCanvas>(parent, "Duels");
            Transform panel = duels.transform;
            Label(panel, "Duel a friend");

            var roomCode = Child<TMP_InputField>(panel, "RoomCode");
            var countdown = Child<TextMeshProUGUI>(panel, "Countdown");
            LabelledButton(panel, "CreateButton", "Create a room", () => missions.CreateDuel(roomCode))
                .onClick.AddListener(() => missions.StartMatchmakerCountdown(countdown));
            LabelledButton(panel, "CopyButton", "Copy", duels.CopyClipboard);

            // JoinDuel reads the field's text component (what it shows), as the scene's OnClick passes it.
            var joinCode = Child<TMP_InputField>(panel, "JoinCode");
            TMP_Text shown = joinCode.textComponent;
            LabelledButton(panel, "PasteButton", "Paste", duels.PasteClipboard);
            LabelledButton(panel, "JoinButton", "Join", () => missions.JoinDuel(shown));

            duels.copyInputField = roomCode;
            duels.pasteInputField = joinCode;
        }
    }
}
