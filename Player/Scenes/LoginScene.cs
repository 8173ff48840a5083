using TMPro;
using UI.StartPanel;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>The login screen: email and password inputs, the login button and the error text.</summary>
    public static class LoginScene
    {
        public static void Build()
        {
            Transform canvas = Canvas();
            Child<TextMeshProUGUI>(canvas, "Title").text = "TelriVik";
            var panel = Child<LoginPanel>(canvas, "LoginPanel");
            var button = Child<Button>(panel.transform, "_loginButton");
            Child<TextMeshProUGUI>(button.transform, "Label").text = "Log in";
            panel.Set("_loginButton", button);
        }
    }
}
