using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DuelsCanvas : MonoBehaviour
{
   public TMP_InputField copyInputField;
   public TMP_InputField pasteInputField;

   /// <summary>
   /// The text must be selected in the TextEditor before Copy puts it on the system clipboard.
   /// </summary>
   public void CopyClipboard()
   {
      //create a new TextEditor object for working with the Systems Clipboard.
      var textEditor = new TextEditor
      {
         text = copyInputField.text
      };
      //select all the text from the text editor
      textEditor.SelectAll();
      //copy the text to the text editor.
      textEditor.Copy();
   }
   
   public void PasteClipboard()
   {
      //create a new TextEditor object for working with the Systems Clipboard.
      var textEditor = new TextEditor();
      //paste the clipboard content that is in the clipboard.
      textEditor.Paste();
      //add the text to the paste field
      pasteInputField.text = textEditor.text;
   }

   public void StartRankedScene()
   {
      // The scene name must match a scene included in the build.
      SceneManager.LoadScene("RankedPvPScene");
   }
}
