/*
 * Turns one text line at a time into a UI action on the running scene, and writes results and
 * errors to the given writer. Run splits off the verb, finds the target through Find or
 * FindWithValue, and calls the matching handler. Both finders walk the active hierarchy through
 * Walk and Named, which build slash-separated paths. Handlers call Unity's event-system interfaces
 * on the target directly, with no raycast, so the target or one of its parents must carry the
 * handler. Between calls the only state that changes is the last hovered object, so the next hover
 * can send exit events to it first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TelriVik.Player
{
    /// <summary>
    /// The console in place of mouse and keyboard: list, click, type, set, key, hover, drag, wait and quit, each naming an object
    /// by its path in the scene ("Canvas/LoginPanel/_emailInput"). Siblings of the same name are told apart as "Name#2".
    /// </summary>
    public class ConsoleActions
    {
        /// <summary>
        /// Gets list output, unknown-verb notices and the messages of the three exception kinds
        /// that Run catches.
        /// </summary>
        private readonly TextWriter _out;
        /// <summary>
        /// The object that last got enter events. Hover sends it exit events before moving on.
        /// Unity's bool conversion treats a destroyed object as none.
        /// </summary>
        private GameObject _hovered;

        public ConsoleActions(TextWriter output) => _out = output;

        /// <summary>Runs one action; returns how many seconds to wait before the next one.</summary>
        public float Run(string line)
        {
            line = line.Trim();
            // Blank lines and lines starting with '#' do nothing and add no wait, so scripts can
            // carry comments.
            if (line.Length == 0 || line.StartsWith("#")) return 0f;
            // The verb is lowercased and the path keeps its case, because paths must match
            // exactly. Example: 'Click Canvas/Ok' gives verb 'click' and path 'Canvas/Ok'.
            string verb = line.Split(' ')[0].ToLowerInvariant();
            string path = line.Substring(verb.Length).Trim();
            try
            {
                switch (verb)
                {
                    case "list": List(); break;
                    case "click": Click(Find(path)); break;
                    case "type": Type(FindWithValue(path, out string text), text); break;
                    case "set": Set(FindWithValue(path, out string value), value); break;
                    // Key names are matched against KeyCode without regard to case. An unknown or
                    // empty name throws ArgumentException, which the catch below reports.
                    case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), path, true)); break;
                    case "hover": Hover(Find(path)); break;
                    case "drag": Drag(FindWithValue(path, out string by), by); break;
                    // The only verb that returns a delay. The seconds are parsed in the invariant
                    // culture, so '0.5' works under any locale. A bad number throws
                    // FormatException and the line waits 0.
                    case "wait": return float.Parse(path, CultureInfo.InvariantCulture);
                    case "quit": Application.Quit(); break;
                    default: _out.WriteLine($"unknown action '{verb}' (list, click, type, set, key, hover, drag, wait, quit)"); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidOperationException)
            {
                // Only these three exception kinds are written out and swallowed. Any other
                // exception from a handler still reaches the caller.
                _out.WriteLine(e.Message);
            }
            return 0f;
        }

        /// <summary>Every active object with its path, roots in creation order, children in sibling order.</summary>
        public static IEnumerable<(string path, GameObject go)> Walk()
        {
            // FindObjectsOfType returns only active objects, so inactive roots and everything
            // under them never get a path. Roots are the transforms with no parent.
            var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
            foreach ((string path, GameObject go) entry in Named(roots.ToList(), null))
            {
                foreach (var item in Walk(entry.path, entry.go)) yield return item;
            }
        }

        /// <summary>
        /// Pre-order, depth first: an object's path comes before every path beneath it.
        /// </summary>
        private static IEnumerable<(string, GameObject)> Walk(string path, GameObject go)
        {
            yield return (path, go);
            // Hidden children are left out before Named numbers the rest, so a hidden sibling
            // never shifts another sibling's '#n'.
            var children = new List<GameObject>();
            foreach (Transform child in go.transform)
            {
                // A disabled canvas draws nothing under it, so nothing there can be seen or clicked.
                if (child.gameObject.activeSelf && !(child.TryGetComponent(out Canvas canvas) && !canvas.enabled)) children.Add(child.gameObject);
            }
            foreach ((string path, GameObject go) entry in Named(children, path))
            {
                foreach (var item in Walk(entry.path, entry.go)) yield return item;
            }
        }

        private static IEnumerable<(string, GameObject)> Named(List<GameObject> objects, string parentPath)
        {
            var seen = new Dictionary<string, int>();
            foreach (GameObject go in objects)
            {
                // Names are counted in sibling order. The first 'Cell' keeps its bare name, the
                // second becomes 'Cell#2' and the third 'Cell#3'. Reordering children changes
                // these paths.
                seen[go.name] = seen.TryGetValue(go.name, out int n) ? n + 1 : 1;
                string name = seen[go.name] == 1 ? go.name : $"{go.name}#{seen[go.name]}";
                yield return (parentPath == null ? name : parentPath + "/" + name, go);
            }
        }

        /// <summary>
        /// Each call walks the whole tree again. The first exact, case-sensitive match in walk
        /// order wins.
        /// </summary>
        public static GameObject Find(string path)
        {
            foreach (var (p, go) in Walk())
            {
                if (p == path) return go;
            }
            throw new ArgumentException($"nothing active at '{path}'");
        }

        /// <summary>
        /// Splits "PATH VALUE" where both may hold spaces ("Cell 0", "Raids Remaining"): the path is the longest leading
        /// part that names an active object.
        /// </summary>
        private static GameObject FindWithValue(string pathAndValue, out string value)
        {
            var objects = Walk().ToDictionary(e => e.path, e => e.go);
            // Tries the whole string first, then cuts back at each space from the right.
            // 'Grid/Cell 0 5' tries 'Grid/Cell 0 5', then 'Grid/Cell 0' (value '5'), then
            // 'Grid/Cell' (value '0 5'). The longest path that exists wins. When no space is left,
            // LastIndexOf gives -1 and the loop ends.
            for (int cut = pathAndValue.Length; cut > 0; cut = pathAndValue.LastIndexOf(' ', cut - 1))
            {
                if (objects.TryGetValue(pathAndValue.Substring(0, cut), out GameObject go))
                {
                    // Trim drops the separating space. An exact match of the whole string leaves
                    // an empty value.
                    value = pathAndValue.Substring(cut).Trim();
                    return go;
                }
                if (cut == 0) break;
            }
            throw new ArgumentException($"nothing active at '{pathAndValue}'");
        }

        private void List()
        {
            foreach (var (path, go) in Walk())
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    string line = Describe(c);
                    // The kind word is padded to nine columns, then come the path and the rest of
                    // the description. 'button "OK"' on Canvas/Ok prints 'button   Canvas/Ok
                    // "OK"'. One object prints a line for each component that has a description.
                    if (line != null) _out.WriteLine($"{line.Split(' ')[0],-9}{path}{line.Substring(line.IndexOf(' '))}");
                }
            }
        }

        /// <summary>
        /// Returns null for any component not matched here, and List prints nothing for it. Every
        /// returned string holds a space, which List relies on to split off the kind word.
        /// </summary>
        private static string Describe(Component c)
        {
            switch (c)
            {
                case Button b:
                    // The label comes from the first TMP_Text on the button or its children, then
                    // from legacy Text. With neither, the button is listed with no label.
                    string label = b.GetComponentInChildren<TMP_Text>()?.text ?? b.GetComponentInChildren<Text>()?.text;
                    return $"button {(label != null ? Quote(label) : "")}{(b.interactable ? "" : " (disabled)")}";
                case TMP_InputField input:
                    return $"input = {Quote(input.text)}";
                case Toggle t:
                    return $"toggle = {(t.isOn ? "on" : "off")}{(t.interactable ? "" : " (disabled)")}";
                case Slider s:
                    return $"slider = {s.value.ToString(CultureInfo.InvariantCulture)} (max {s.maxValue.ToString(CultureInfo.InvariantCulture)})";
                case TMP_Dropdown d:
                    // Guards the index so that an empty option list or an out-of-range value shows
                    // "" instead of throwing.
                    string option = d.value >= 0 && d.value < d.options.Count ? d.options[d.value].text : "";
                    return $"dropdown = {d.value} {Quote(option)} of [{string.Join(", ", d.options.Select(o => o.text))}]";
                // Texts inside an input field, such as its placeholder, are skipped because the
                // input line already shows the value. Disabled and empty texts are skipped too.
                case TMP_Text tmp when tmp.enabled && !string.IsNullOrEmpty(tmp.text) && tmp.GetComponentInParent<TMP_InputField>() == null:
                    return $"text {Quote(tmp.text)}";
                case Text text when text.enabled && !string.IsNullOrEmpty(text.text):
                    return $"text {Quote(text.text)}";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Newlines are escaped so that each listed item stays on one output line.
        /// </summary>
        private static string Quote(string s) => "\"" + s.Replace("\n", "\\n") + "\"";

        private void Click(GameObject go)
        {
            // Only click handlers on the object itself are called, not those on its parents. The
            // pointer position is the object's transform position.
            var handlers = go.GetComponents<IPointerClickHandler>();
            if (handlers.Length == 0) throw new ArgumentException($"'{go.name}' can't be clicked");
            var data = new PointerEventData(EventSystem.current) { position = go.transform.position };
            foreach (IPointerClickHandler h in handlers) h.OnPointerClick(data);
        }

        private void Type(GameObject go, string text)
        {
            var input = go.GetComponent<TMP_InputField>() ?? throw new ArgumentException($"'{go.name}' is not an input");
            // The whole text is assigned in one step, not character by character.
            input.text = text;
        }

        private void Set(GameObject go, string value)
        {
            // As a pointer can't, set doesn't move a control that isn't interactable.
            if (go.TryGetComponent(out Selectable selectable) && !selectable.interactable) throw new ArgumentException($"'{go.name}' is disabled");
            if (go.TryGetComponent(out Toggle toggle))
            {
                // Matching is case-sensitive, and anything else turns the toggle off, so 'On' or
                // 'yes' switches it off.
                toggle.isOn = value == "on" || value == "true" || value == "1";
            }
            else if (go.TryGetComponent(out Slider slider))
            {
                // A bad number throws FormatException before the slider moves. After the value
                // changes, pointer-up handlers on the slider run as if a handle were released.
                slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                var data = new PointerEventData(EventSystem.current);
                foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            }
            else if (go.TryGetComponent(out TMP_Dropdown dropdown))
            {
                // An option's text is tried before an index, so an option named '2' wins over
                // index 2. A value that matches neither throws FormatException from int.Parse.
                int index = dropdown.options.FindIndex(o => o.text == value);
                dropdown.value = index >= 0 ? index : int.Parse(value, CultureInfo.InvariantCulture);
            }
            else
            {
                throw new ArgumentException($"'{go.name}' is not a toggle, slider or dropdown");
            }
        }

        private void Hover(GameObject go)
        {
            var data = new PointerEventData(EventSystem.current) { position = go.transform.position };
            if (_hovered)
            {
                // Exit events go to the previous object and all of its parents, shared parents
                // included, before enter events go to the new object and its parents.
                foreach (IPointerExitHandler h in SelfAndParents<IPointerExitHandler>(_hovered)) h.OnPointerExit(data);
            }
            _hovered = go;
            foreach (IPointerEnterHandler h in SelfAndParents<IPointerEnterHandler>(go)) h.OnPointerEnter(data);
        }

        /// <summary>
        /// Presses on the object, moves the pointer by "DX DY" screen pixels (y up) and lets go. As in Unity, the drag goes
        /// to the nearest object up from it that takes drags (a scroll list).
        /// </summary>
        private static void Drag(GameObject go, string by)
        {
            // 'drag Scroll 0 -200' gives d = {0, -200}, which moves the pointer 200 pixels down.
            // Anything other than two numbers is a FormatException.
            float[] d = by.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            if (d.Length != 2) throw new FormatException("drag PATH DX DY");
            // The first drag handler found walking up from the object picks the target. Every drag
            // handler on that target then gets one OnDrag with the whole delta, then OnEndDrag.
            var target = SelfAndParents<IDragHandler>(go).OfType<Component>().FirstOrDefault()?.gameObject
                ?? throw new ArgumentException($"'{go.name}' can't be dragged");
            var data = new PointerEventData(EventSystem.current) { position = go.transform.position, delta = new Vector2(d[0], d[1]) };
            foreach (IDragHandler h in target.GetComponents<IDragHandler>()) h.OnDrag(data);
            foreach (IEndDragHandler h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
        }

        /// <summary>The handlers a pointer event reaches: the object's and its parents', as Unity sends enter and exit.</summary>
        private static IEnumerable<T> SelfAndParents<T>(GameObject go)
        {
            // Walks from the object up to its root, so handlers on nearer objects come first, and
            // Drag takes the nearest one.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (T h in t.GetComponents<T>()) yield return h;
            }
        }
    }
}
