using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TelriVik.Tests
{
    public class LogErrorPopupTests
    {
        [Fact]
        public void PopUpError_shows_the_text_and_CloseError_hides_the_popup_after_its_slide()
        {
            PlayerLoop.Reset();
            LogErrorPopupManager popup = null;
            SceneManager.RegisterScene("PopupTest", () =>
            {
                var canvas = new GameObject("Canvas", typeof(Canvas));
                popup = new GameObject("LogErrorPopup").AddComponent<LogErrorPopupManager>();
                popup.transform.SetParent(canvas.transform);
            });
            SceneManager.LoadScene("PopupTest");
            PlayerLoop.Tick(0.02f);
            PlayerLoop.Tick(0.02f);
            Assert.False(popup.gameObject.activeSelf);

            popup.PopUpError("[Backend.Login:42] HTTP/1.1 403 Forbidden");
            Assert.True(popup.gameObject.activeSelf);
            var texts = popup.GetComponentsInChildren<TMPro.TMP_InputField>();
            Assert.Contains(texts, t => t.text == "[Backend.Login:42] HTTP/1.1 403 Forbidden");
            for (int i = 0; i < 30; i++) PlayerLoop.Tick(0.02f);
            Assert.Equal(0f, popup.transform.localPosition.y, 3);

            popup.CloseError();
            PlayerLoop.Tick(0.2f);
            Assert.True(popup.gameObject.activeSelf);
            for (int i = 0; i < 5; i++) PlayerLoop.Tick(0.1f);
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(-450f, popup.transform.localPosition.y, 3);
        }
    }
}
