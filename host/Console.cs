// The console: the stand-in's screen and input device. One command a line; paths are object paths
// under the scene's root, "name[i]" picking the i-th of same-named siblings (from 0).
//   show [path]                            active objects with what they show
//   set <path> <value>                     toggle on/off, field text (then end of edit), slider value
//   click <path>                           a pointer press and click on the object
//   call <path> <Component>.<Method> [args]  a public handler, as a UI event calls it
//   point <path> [right]                   the pointer over the object, pressed for one frame (left button unless right)
//   copy <path>                            a field's text to the clipboard, as select all and Ctrl+C
// Each of set, click, call, point and copy is followed by 0.1 s of frames.
//   wait <seconds>                         frames for that much simulated time
//   quit
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class HostConsole
{
    static GameObject Root => EngineLoop.Roots.FirstOrDefault(r => r && r.name == "Main");

    /// <summary>Runs the first frames, then one command a line until quit or the end of input.</summary>
    public static void Run(TextReader input, TextWriter output)
    {
        EngineLoop.Run(1);
        string line;
        while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
        {
            try { output.Write(Do(line)); }
            catch (Exception e) { output.WriteLine("error: " + (e.InnerException ?? e).Message); }
            output.Flush();
        }
        if (!EngineLoop.QuitRequested) Application.Quit();
    }

    /// <summary>Carries out one command and returns what it prints.</summary>
    public static string Do(string line)
    {
        var w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        string arg = w.Length > 2 ? w[2] : "";
        switch (w[0])
        {
            case "show": return Show(w.Length > 1 ? Find(w[1]) : Root);
            case "wait": EngineLoop.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); return "";
            case "quit": Application.Quit(); return "";
        }
        if (w.Length < 2) return "error: " + w[0] + " needs a path\n";
        var go = Find(w[1]);
        if (!go.activeInHierarchy) return "error: " + w[1] + " is not showing\n";
        string r = "";
        switch (w[0])
        {
            case "set": Set(go, arg); break;
            case "click": Click(go); break;
            case "call": r = Call(go, arg); break;
            case "point": Input.pointerTarget = go; Input.pointerDown = true; Input.pointerButton = arg == "right" ? 1 : 0; break;
            case "copy": GUIUtility.systemCopyBuffer = go.GetComponent<TMP_InputField>().text; break;
            default: return "error: unknown command " + w[0] + "\n";
        }
        EngineLoop.Run(0.1f);
        return r;
    }

    static GameObject Find(string path)
    {
        var t = Root.transform;
        foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            int b = part.LastIndexOf('[');
            string name = b > 0 && part.EndsWith("]") ? part.Substring(0, b) : part;
            int i = b > 0 && part.EndsWith("]") ? int.Parse(part.Substring(b + 1, part.Length - b - 2)) : 0;
            t = t.Cast<Transform>().Where(c => c.name == name).Skip(i).FirstOrDefault()
                ?? throw new ArgumentException("no object " + path);
        }
        return t.gameObject;
    }

    static string PathOf(Transform t)
    {
        var parts = new List<string>();
        for (; t.parent; t = t.parent)
        {
            var same = t.parent.Cast<Transform>().Where(c => c.name == t.name).ToList();
            parts.Insert(0, same.Count > 1 ? $"{t.name}[{same.IndexOf(t)}]" : t.name);
        }
        return string.Join("/", parts);
    }

    static string Show(GameObject go)
    {
        if (!go.activeInHierarchy) return PathOf(go.transform) + " (not showing)\n";
        var sb = new StringBuilder();
        void Walk(Transform t)
        {
            string d = Describe(t.gameObject);
            if (d != "") sb.Append(PathOf(t)).Append(d).Append('\n');
            foreach (Transform c in t) if (c.gameObject.activeSelf) Walk(c);
        }
        Walk(go.transform);
        return sb.ToString();
    }

    // what an object shows: texts, toggles, fields, sliders, sprites, buttons, sounds playing, bar heights
    static string Describe(GameObject go)
    {
        var d = new StringBuilder();
        foreach (var c in go.GetComponents<Component>())
            switch (c)
            {
                case TMP_Text x when x.text != "": d.Append(" \"" + x.text.Replace("\n", "\\n") + "\""); break;
                case Text x when x.text != "": d.Append(" \"" + x.text.Replace("\n", "\\n") + "\""); break;
                case Toggle x: d.Append(x.isOn ? " [on]" : " [off]").Append(x.interactable ? "" : " disabled"); break;
                case Button x: d.Append(" button").Append(x.interactable && x.enabled ? "" : " disabled"); break;
                case TMP_InputField x: d.Append(" field \"" + x.text + "\"").Append(x.interactable ? "" : " disabled"); break;
                case InputField x: d.Append(" field \"" + x.text + "\"").Append(x.interactable ? "" : " disabled"); break;
                case Slider x: d.Append(" slider " + x.value.ToString(CultureInfo.InvariantCulture)); break;
                case Image x when x.sprite: d.Append(" sprite " + x.sprite.name); break;
                case AudioSource x when x.isPlaying: d.Append(" playing"); break;
            }
        // a chart bar's height is its scale
        if (go.transform.localScale.y != 1) d.Append(" height " + go.transform.localScale.y.ToString(CultureInfo.InvariantCulture));
        return d.ToString();
    }

    static void Set(GameObject go, string v)
    {
        if (go.GetComponent<Toggle>() is Toggle t) t.isOn = v is "on" or "true" or "1";
        else if (go.GetComponent<Slider>() is Slider s) s.value = float.Parse(v, CultureInfo.InvariantCulture);
        else if (go.GetComponent<TMP_InputField>() is TMP_InputField f) { f.Select(); f.ActivateInputField(); f.text = v; f.DeactivateInputField(); }
        else if (go.GetComponent<InputField>() is InputField g) { g.ActivateInputField(); g.text = v; g.DeactivateInputField(); }
        else throw new ArgumentException("nothing to set on " + go.name);
    }

    // as a pointer press and release on the object: it is selected, then clicked
    static void Click(GameObject go)
    {
        var e = new PointerEventData(EventSystem.current) { pointerPress = go };
        foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
        foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(e);
    }

    static string Call(GameObject go, string arg)
    {
        var w = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var cm = w[0].Split('.');
        var c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == cm[0])
            ?? throw new ArgumentException("no " + cm[0] + " on " + go.name);
        var m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == cm[1] && x.GetParameters().Length == w.Length - 1)
            ?? throw new ArgumentException("no " + w[0] + " with " + (w.Length - 1) + " arguments");
        var ps = m.GetParameters();
        var args = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            args[i] = ps[i].ParameterType.IsEnum ? Enum.Parse(ps[i].ParameterType, w[i + 1])
                : Convert.ChangeType(w[i + 1], ps[i].ParameterType, CultureInfo.InvariantCulture);
        var r = m.Invoke(c, args);
        if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb) { mb.StartCoroutine(e); return ""; }
        return m.ReturnType == typeof(void) ? "" : r + "\n";
    }
}
