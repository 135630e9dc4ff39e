// The Unity player's part: sets up the data folder, registers and loads the scenes, then runs frames for one typed command a line
// (wait, click, call, tap, drag, back, show, quit). At the end of input it saves and quits.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Program
{
    /// <summary>
    /// Flushes after every line so that each echo or error is written out before the next command
    /// is read.
    /// </summary>
    static void Say(string s) { Console.Out.WriteLine(s); Console.Out.Flush(); }

    static int Main(string[] args)
    {
        string data = "save";
        // The value after the last "--data" wins, and "save" is kept when there is none; a
        // "--data" given as the very last argument is ignored because the loop stops one short of
        // the end.
        for (int i = 0; i < args.Length - 1; i++) if (args[i] == "--data") data = args[i + 1];
        Loop(data);
        return 0;
    }

    static void Loop(string data)
    {
        // The scenes must be registered before "0.Init" can be loaded by name.
        EngineHost.Init(data);
        Scenes.Register();
        EngineHost.LoadScene("0.Init");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with "#" are skipped without being echoed.
            if (line == "" || line.StartsWith("#")) continue;
            Say("> " + line);
            // Splits the line into tokens, where a quoted token loses its quotes and keeps its
            // spaces: call Shop.Buy "red ball" 2 gives call, Shop.Buy, red ball, 2.
            var parts = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            // The raw rest of the line after the first space, with quotes and inner spaces intact;
            // wait, click, drag and show read it whole, and call uses it for its fallback.
            string arg = parts.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
            // Leaves the loop early; at the end of input the loop also ends, and both reach
            // EngineHost.Quit.
            if (parts[0] == "quit") break;
            // A failing command only prints its error and the next line is still read; for a
            // reflected call, the inner exception's message is shown.
            try { Run(parts[0], arg, parts.Skip(1).ToArray()); }
            catch (Exception e) { Say("error: " + (e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e).Message); }
        }
        EngineHost.Quit();
    }

    static void Run(string cmd, string arg, string[] a)
    {
        // The screen centre is the drag's start and the tap's default point; a tap always uses the
        // centre height.
        float cx = Screen.width / 2f, cy = Screen.height / 2f;
        switch (cmd)
        {
            // Parsed with the invariant culture, so "0.5" reads the same under any locale.
            case "wait": EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "click":
                // Takes the first enabled button whose object matches by name or path (see
                // Matches).
                var button = Live().SelectMany(g => g.GetComponents<Button>()).FirstOrDefault(b => b.isActiveAndEnabled && Matches(b.gameObject, arg));
                if (button == null) { Say("error: no active button " + arg); return; }
                if (!button.interactable) { Say("error: button " + arg + " is not interactable"); return; }
                // A throwing handler is logged, and a frame still runs afterwards.
                try { button.onClick.Invoke(); } catch (Exception e) { Debug.LogException(e); }
                EngineHost.Frame();
                break;
            // Passes the text after the TYPE.METHOD token, which Call uses when no overload takes
            // the split arguments.
            case "call": Call(a, arg.Substring(a[0].Length).Trim()); EngineHost.Frame(); break;
            case "tap":
                EngineHost.PointerDown(a.Length > 0 ? float.Parse(a[0], CultureInfo.InvariantCulture) : cx, cy);
                EngineHost.Frame(); EngineHost.PointerUp(); EngineHost.Frame();
                break;
            case "drag":
                float dx = float.Parse(arg, CultureInfo.InvariantCulture);
                EngineHost.PointerDown(cx, cy); EngineHost.Frame();
                // Six equal steps with a frame after each: dx = 60 moves the pointer to cx+10,
                // cx+20, up to cx+60.
                for (int i = 1; i <= 6; i++) { EngineHost.PointerMove(cx + dx * i / 6, cy); EngineHost.Frame(); }
                EngineHost.PointerUp(); EngineHost.Frame();
                break;
            case "back": EngineHost.PressKey(KeyCode.Escape); EngineHost.Frame(); break;
            case "pause": case "resume": EngineHost.Pause(cmd == "pause"); EngineHost.Frame(); break;
            case "show":
                var obj = Live().FirstOrDefault(g => g.activeInHierarchy && Matches(g, arg));
                if (obj == null) { Say("error: no active object " + arg); return; }
                Say(obj.name + " at " + obj.transform.localPosition);
                // Includes the object itself, and prints every Text and TextMesh with its line
                // breaks shown as " | ".
                foreach (var t in obj.GetComponentsInChildren<Component>())
                    if (t is Text tx) Say(t.name + ": " + tx.text.Replace("\n", " | "));
                    else if (t is TextMesh tm) Say(t.name + ": " + tm.text.Replace("\n", " | "));
                break;
            default: Say("error: unknown command '" + cmd + "'"); break;
        }
    }

    /// <summary>
    /// A snapshot array, so the lookups work on a fixed list.
    /// </summary>
    static GameObject[] Live() => EngineHost.AllObjects.ToArray();

    static bool Matches(GameObject g, string name)
    {
        if (g.name == name) return true;
        string path = g.name;
        for (var t = g.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        // For a button at Canvas/Shop/item-11/BtnPay, "BtnPay", the full path and "item-11/BtnPay"
        // all match, but "Pay" does not, because the suffix must begin after a slash.
        return path == name || path.EndsWith("/" + name);
    }

    // call TYPE.METHOD [ARG…]: the live component of TYPE (or the type's static Instance), as a handler wired in a scene would.
    static void Call(string[] a, string rest = "")
    {
        // Splits at the last dot, so in "Ns.Shop.Buy" the type is "Ns.Shop" and the method is
        // "Buy".
        int dot = a.Length > 0 ? a[0].LastIndexOf('.') : -1;
        if (dot < 0) { Say("error: usage call TYPE.METHOD [ARG…]"); return; }
        string typeName = a[0].Substring(0, dot), method = a[0].Substring(dot + 1);
        var args = a.Skip(1).ToArray();
        // An assembly whose GetTypes throws contributes no types instead of stopping the search.
        var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => { try { return x.GetTypes(); } catch { return new Type[0]; } }).ToArray();
        // An exact full name is tried before a short name.
        var type = types.FirstOrDefault(t => t.FullName == typeName) ?? types.FirstOrDefault(t => t.Name == typeName);
        if (type == null) { Say("error: no type " + typeName); return; }
        object target = null;
        // A component type is looked up among the scene objects first; the static Instance field,
        // then the Instance property, then the instance field are used only when that finds
        // nothing.
        if (typeof(Component).IsAssignableFrom(type))
            target = (object)Object.FindObjectOfType(type) ?? Live().SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(type.IsInstanceOfType);
        target ??= (object)type.GetField("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetValue(null)
            ?? type.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetValue(null)
            ?? type.GetField("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetValue(null);
        // TYPE.TYPE names a constructor (new TYPE(ARG…)), as a script that builds one would.
        var m = (method == type.Name ? type.GetConstructors().Cast<MethodBase>() : type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            .Where(x => method == type.Name || x.Name == method).OrderByDescending(x => x.GetParameters().Length == args.Length)
            .FirstOrDefault(x => x.GetParameters().Length >= args.Length && x.GetParameters().Skip(args.Length).All(p => p.IsOptional));
        // When no overload fits several arguments, the call is retried once with the whole rest of
        // the line as a single argument: call Shop.Buy red ball first tries two parameters, then
        // "red ball".
        if (m == null && args.Length > 1) { Call(new[] { a[0], rest }); return; } // one parameter: the rest of the line, spaces and all
        if (m == null) { Say("error: no public method " + typeName + "." + method + " with " + args.Length + " argument(s)"); return; }
        // An instance method needs a target, and a destroyed Unity object counts as missing
        // through its bool conversion.
        if (!m.IsStatic && !m.IsConstructor && (target == null || target is Object u && !u)) { Say("error: no live " + typeName); return; }
        var ps = m.GetParameters();
        // Parameters beyond the given arguments take their declared defaults.
        var values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object r;
        try { r = m is ConstructorInfo c ? c.Invoke(values) : m.Invoke(m.IsStatic ? null : target, values); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
        // A returned IEnumerator is run as a coroutine on the target; otherwise constructors and
        // non-void methods print their result.
        if (r is IEnumerator it && target is MonoBehaviour mb) mb.StartCoroutine(it);
        else if (m is ConstructorInfo || ((MethodInfo)m).ReturnType != typeof(void)) Say(typeName + "." + method + " = " + Text(r));
    }

    // A result as text: its own ToString where the type has one, else its public fields and properties as JSON.
    static string Text(object r) => r == null || r is string || r.GetType().IsPrimitive || r.GetType().IsEnum
        || r.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object) ? r + ""
        : System.Text.Json.JsonSerializer.Serialize(r, new System.Text.Json.JsonSerializerOptions { IncludeFields = true, Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } });

    static object Convert(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t.GetConstructor(new[] { typeof(string) }) is ConstructorInfo c) return c.Invoke(new object[] { s }); // e.g. JSONObject from its text
        // Any other text, such as "0" or "yes", gives false.
        if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        // For numbers and other convertible types the invariant culture is used, so "1.5" parses
        // the same under any locale.
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }
}
