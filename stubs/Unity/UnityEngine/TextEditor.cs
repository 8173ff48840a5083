// Stand-in for Unity: UnityEngine.TextEditor (only the clipboard use the game makes of it). The
// system clipboard is one process-wide string.
namespace UnityEngine
{
    public class TextEditor
    {
        private static string _clipboard = "";

        private int _selectStart;
        private int _selectEnd;

        public string text { get; set; } = "";

        public void SelectAll()
        {
            _selectStart = 0;
            _selectEnd = text?.Length ?? 0;
        }

        // Copies the selected text; with nothing selected the clipboard is left as it is.
        public void Copy()
        {
            int start = Clamp(System.Math.Min(_selectStart, _selectEnd));
            int end = Clamp(System.Math.Max(_selectStart, _selectEnd));
            if (end > start)
                _clipboard = text.Substring(start, end - start);
        }

        // Replaces the selection (or inserts at the cursor) with the clipboard text.
        public bool Paste()
        {
            if (string.IsNullOrEmpty(_clipboard))
                return false;
            string current = text ?? "";
            int start = Clamp(System.Math.Min(_selectStart, _selectEnd));
            int end = Clamp(System.Math.Max(_selectStart, _selectEnd));
            text = current.Substring(0, start) + _clipboard + current.Substring(end);
            _selectStart = _selectEnd = start + _clipboard.Length;
            return true;
        }

        private int Clamp(int index) => System.Math.Max(0, System.Math.Min(index, text?.Length ?? 0));
    }
}
