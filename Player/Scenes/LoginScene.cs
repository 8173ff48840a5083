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
            var email = Child<TMP_InputField>(panel.transform, "_emailInput");
            var password = Child<TMP_InputField>(panel.transform, "_passwordInput");
            var button = Child<Button>(panel.transform, "_loginButton");
            Child<TextMeshProUGUI>(button.transform, "Label").text = "Log in";
            // One above the other, which is the order Tab moves through them.
            ((RectTransform)email.transform).anchoredPosition = new Vector2(0f, 40f);
            ((RectTransform)password.transform).anchoredPosition = new Vector2(0f, -40f);
            ((RectTransform)button.transform).anchoredPosition = new Vector2(0f, -120f);
            panel.Set("_emailInput", email).Set("_passwordInput", password).Set("_loginButton", button);
        }
    }
}
