using System.Collections;
using TMPro;
using UnityEngine;

namespace TelriVik.UI
{
    /// <summary>
    /// Dialog box of the dungeon floor. SetDialog types the text out letter by letter; Writing is
    /// true until the whole text is shown, which is what the dungeon flow waits on.
    /// </summary>
    public class DungeonDialog : MonoBehaviour
    {
        [SerializeField] private GameObject _dialogPanel;
        [SerializeField] private TMP_Text _dialogText;
        [SerializeField] private float _secondsPerLetter = 0.03f;

        private Coroutine _writingCoroutine;

        public bool Writing { get; private set; }

        public void ShowDialogPanel(bool show)
        {
            _dialogPanel.SetActive(show);
        }

        /// <summary>
        /// Shows the panel and starts writing, replacing any text still being written.
        /// </summary>
        public void SetDialog(string dialog)
        {
            if (_writingCoroutine != null)
            {
                StopCoroutine(_writingCoroutine);
            }

            ShowDialogPanel(true);
            Writing = true;
            _writingCoroutine = StartCoroutine(WriteDialog(dialog));
        }

        private IEnumerator WriteDialog(string dialog)
        {
            _dialogText.text = "";
            for (int i = 1; i <= dialog.Length; i++)
            {
                _dialogText.text = dialog.Substring(0, i);
                yield return new WaitForSeconds(_secondsPerLetter);
            }

            _writingCoroutine = null;
            Writing = false;
        }
    }
}
