// Stand-in for the device's screen and touch: the console prints what the visible views show and takes typed lines
// as touches. Not Unity's code. The app's views are found by their shape: MonoBehaviours with a public bool IsVisible
// and a camera (a higher camera depth draws on top; at equal depth the one shown last is on top).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class ConsoleScreen
    {
        /// <summary>How a line's work settles: at least MinSeconds, then until no web request is in flight for QuietSeconds, at most MaxSeconds.</summary>
        public static float MinSeconds = 0.5f, QuietSeconds = 0.3f, MaxSeconds = 20f;
        const int MaxText = 300;
        static readonly Dictionary<Type, (PropertyInfo visible, PropertyInfo camera)> viewTypes = new();
        static readonly Dictionary<MonoBehaviour, long> shownAt = new();
        static readonly HashSet<MonoBehaviour> wasVisible = new();
        static List<MonoBehaviour> views = new();
        static int seenObjects = -1;
        static long shows;
        static bool watching;

        const string Help = @"Commands (command words in any case):
  screen                      print the screen again
  tap <label>                 tap the button with that label (top view first), or a tappable object by name (side menu: tap WOK)
  <Handler> [args]            call a view's public method, e.g. LoginButtonTapped; an alert: ButtonTapped YES
  <Handler> <n> [args]        call it on the n-th list cell (or other part) of the visible views that has it
  type <name> <text>          type into the input field named so (or inside the object named so); text may be empty
  set <name> on|off           set a toggle;  set <name> <option|index> a dropdown;  set <name> <number> a slider
  wait <seconds>              let that much time pass
  help, quit
On the screen: [ label ] a button (""disabled"" when it can't be tapped), ( name ) a tappable object,
name = ""text"" an input field, name: on|off a toggle, name: ""option"" (i/n) a dropdown, name: 0.5 a slider.";

        /// <summary>Prints the screen after the start has settled, then takes typed lines until "quit" or the end of input.</summary>
        public static void Run()
        {
            LogToFile();
            SettleStart();
            Console.WriteLine(Screen());
            bool echo = Console.IsInputRedirected;
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase)) break;
                if (line.Trim().Length == 0) continue;
                if (echo) Console.WriteLine("> " + line);
                Console.WriteLine(Execute(line));
            }
        }

        /// <summary>Debug.Log lines go to wok.log under Application.persistentDataPath; with WOK_LOG=console warnings and errors are printed too.</summary>
        static void LogToFile()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var log = new StreamWriter(Path.Combine(Application.persistentDataPath, "wok.log"), false) { AutoFlush = true };
            bool toConsole = string.Equals(Environment.GetEnvironmentVariable("WOK_LOG"), "console", StringComparison.OrdinalIgnoreCase);
            Debug.Sink = (type, line) =>
            {
                lock (log) log.WriteLine((type == LogType.Log ? "" : type + ": ") + line);
                if (toConsole && type != LogType.Log) Console.WriteLine($"[{type}] {line}");
            };
        }

        /// <summary>Starts tracking which view was shown last (called by the other members; tests may call it right after the start).</summary>
        public static void Watch()
        {
            if (!watching) { watching = true; Player.AddFrameHook(Track); }
            Track();
        }

        /// <summary>Runs frames until the launch view has given way to another (at most MaxSeconds), then until the work settles.</summary>
        public static void SettleStart()
        {
            Watch();
            string first = string.Join(",", Visible().Select(v => v.name));
            Player.RunUntil(() => string.Join(",", Visible().Select(v => v.name)) != first, MaxSeconds);
            Settle();
        }

        /// <summary>Runs frames: at least minSeconds, then until no web request has been in flight for QuietSeconds (at most MaxSeconds).</summary>
        public static void Settle(float minSeconds = -1f)
        {
            Watch();
            if (minSeconds < 0) minSeconds = MinSeconds;
            float start = Player.time, lastBusy = start;
            while (Player.time - start < MaxSeconds)
            {
                if (Player.Busy) lastBusy = Player.time;
                else if (Player.time - start >= minSeconds - 1e-4f && Player.time - lastBusy >= QuietSeconds - 1e-4f) break;
                Player.Frame();
            }
        }

        // ---- the views ----
        static (PropertyInfo visible, PropertyInfo camera) ViewShape(Type t)
        {
            if (viewTypes.TryGetValue(t, out var shape)) return shape;
            var visible = t.GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.Name == "IsVisible" && p.PropertyType == typeof(bool));
            var camera = t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(p => p.Name == "camera" && p.PropertyType == typeof(Camera));
            return viewTypes[t] = visible != null && camera != null ? (visible, camera) : default;
        }

        static List<MonoBehaviour> Views()
        {
            if (seenObjects != GameObject.all.Count || views.Any(v => v.destroyed))
            {
                views = GameObject.all.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<MonoBehaviour>())
                    .Where(c => !c.destroyed && ViewShape(c.GetType()).visible != null).ToList();
                seenObjects = GameObject.all.Count;
            }
            return views;
        }

        static bool IsShown(MonoBehaviour v) => !v.destroyed && v.gameObject.activeInHierarchy && (bool)ViewShape(v.GetType()).visible.GetValue(v);
        static float Depth(MonoBehaviour v) => (ViewShape(v.GetType()).camera.GetValue(v) as Camera)?.depth ?? 0f;

        static void Track()
        {
            foreach (var v in Views())
                if (!IsShown(v)) wasVisible.Remove(v);
                else if (wasVisible.Add(v)) shownAt[v] = ++shows;
            foreach (var gone in shownAt.Keys.Where(v => v.destroyed).ToList()) { shownAt.Remove(gone); wasVisible.Remove(gone); }
        }

        /// <summary>The visible views, top first.</summary>
        static List<MonoBehaviour> Visible()
        {
            Track();
            return Views().Where(IsShown).OrderByDescending(Depth).ThenByDescending(v => shownAt.GetValueOrDefault(v)).ToList();
        }

        /// <summary>Active objects of a view in hierarchy order.</summary>
        static IEnumerable<GameObject> Objects(MonoBehaviour view) => Walk(view.transform).Select(t => t.gameObject);
        static IEnumerable<Transform> Walk(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            yield return t;
            foreach (var c in t.children.ToList()) foreach (var d in Walk(c)) yield return d;
        }

        static TMP_Text Label(Button b) => b.GetComponentsInChildren<TMP_Text>(true).FirstOrDefault();
        static string LabelText(Button b) => Label(b)?.text is { Length: > 0 } s ? s : b.name;
        static bool Usable(Selectable s) => s.isActiveAndEnabled && s.IsInteractable();
        static bool IsAppType(Type t) => t.Assembly != typeof(MonoBehaviour).Assembly && t != typeof(object);
        static string InputName(TMP_InputField f)
        {
            var parent = f.transform.parent;
            return parent != null && parent.parent != null && parent.gameObject.components.Any(c => c is MonoBehaviour && IsAppType(c.GetType()) && ViewShape(c.GetType()).visible == null) ? parent.name : f.name;
        }
        static string Short(string s) => s.Length > MaxText ? s[..MaxText] + "..." : s;
        static string Number(float f) => f.ToString("0.###", CultureInfo.InvariantCulture);

        // ---- printing ----
        /// <summary>What the screen shows: each visible view, top first, with its texts and controls.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            var shown = Visible();
            if (shown.Count == 0) return "(nothing is shown)";
            foreach (var view in shown)
            {
                sb.AppendLine("=== " + view.name + " ===");
                var skip = new HashSet<Object>();
                foreach (var go in Objects(view))
                    foreach (var c in go.components.ToArray())
                    {
                        if (c.destroyed || skip.Contains(c) || (c is Behaviour b && !b.enabled)) continue;
                        string line = Describe(c, skip);
                        if (line != null) sb.Append("  ").AppendLine(line.Replace("\n", "\n    "));
                    }
            }
            return sb.ToString().TrimEnd();
        }

        static string Describe(Component c, HashSet<Object> skip)
        {
            switch (c)
            {
                case Button b:
                    if (Label(b) is TMP_Text label) skip.Add(label);
                    return "[ " + LabelText(b) + " ]" + (Usable(b) ? "" : " disabled");
                case TMP_InputField f:
                    foreach (var t in f.GetComponentsInChildren<TMP_Text>(true)) skip.Add(t);
                    if (f.textComponent != null) skip.Add(f.textComponent);
                    if (f.placeholder != null) skip.Add(f.placeholder);
                    string value = f.inputType == TMP_InputField.InputType.Password ? new string('*', f.text.Length) : f.text;
                    return InputName(f) + " = \"" + Short(value) + "\"" + (f.readOnly ? " read-only" : Usable(f) ? "" : " disabled");
                case TMP_Dropdown d:
                    skip.Add(d.captionText);
                    string caption = d.options.Count == 0 ? "" : d.options[Math.Clamp(d.value, 0, d.options.Count - 1)].text;
                    return d.name + ": \"" + caption + "\" (" + (d.options.Count == 0 ? 0 : d.value + 1) + "/" + d.options.Count + ")" + (Usable(d) ? "" : " disabled");
                case Toggle t: return t.name + ": " + (t.isOn ? "on" : "off") + (Usable(t) ? "" : " disabled");
                case Slider s: return s.name + ": " + Number(s.value);
                case TMP_Text t:
                    string text = t.GetParsedText().Trim();
                    return text.Length == 0 ? null : Short(text);
                case MonoBehaviour m when m is IPointerClickHandler && m is not Selectable:
                    return "( " + m.name + " )";
            }
            return null;
        }

        // ---- typed lines ----
        /// <summary>Runs one typed line and returns the reply: the screen after the work it started settled, or why nothing was done.</summary>
        public static string Execute(string line)
        {
            Watch();
            line = (line ?? "").Trim('\r', '\n');
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            string command = words[0].ToLowerInvariant(), rest = line.TrimStart()[words[0].Length..];
            rest = rest.StartsWith(' ') ? rest[1..] : rest;
            int errors = Player.Exceptions.Count;
            string reply;
            try
            {
                switch (command)
                {
                    case "help": return Help + HandlersHelp();
                    case "screen": return Screen();
                    case "quit": return "";
                    case "wait":
                        if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
                            return "wait takes a number of seconds, e.g. wait 2";
                        Player.Run(seconds);
                        Settle(0f);
                        return Screen();
                    case "tap": reply = Tap(rest.Trim()); break;
                    case "type": reply = TypeInto(words.Length > 1 ? words[1] : "", words.Length > 1 ? After(rest, words[1]) : ""); break;
                    case "set": reply = words.Length < 3 ? "set takes a name and a value, e.g. set rememberToggle on" : Set(words[1], After(rest, words[1]).Trim()); break;
                    default: reply = Call(words[0], words.Skip(1).ToArray()); break;
                }
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException { InnerException: not null } t) ex = t.InnerException;
                reply = "! the app threw " + ex.GetType().Name + ": " + ex.Message + "\n";
            }
            if (reply == null || !reply.EndsWith("\n")) return reply;
            reply = reply.TrimStart('\n');
            Settle();
            int thrown = Player.Exceptions.Count - errors;
            if (thrown > 0) reply += $"! the app threw {thrown} exception(s) meanwhile, last: {Player.Exceptions[^1].GetType().Name}: {Short(Player.Exceptions[^1].Message)}\n";
            return reply + Screen();
        }

        static string After(string rest, string word) { var r = rest.TrimStart()[word.Length..]; return r.StartsWith(' ') ? r[1..] : r; }
        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        /// <summary>The object is named so; "a/b" names b under a.</summary>
        static bool Named(Transform t, string name)
        {
            foreach (var part in name.Split('/').Reverse()) { if (t == null || !Same(t.name, part)) return false; t = t.parent; }
            return true;
        }
        static bool UnderNamed(Transform t, Transform view, string name) { for (; t != null && t != view; t = t.parent) if (Named(t, name)) return true; return false; }

        // Replies ending in a line break succeeded: the work settles and the screen follows. Others are printed alone.
        static string Tap(string label)
        {
            if (label.Length == 0) return "tap takes a button's label, e.g. tap Login";
            foreach (var view in Visible())
            {
                var button = Objects(view).SelectMany(g => g.GetComponents<Button>()).FirstOrDefault(b => Same(LabelText(b), label));
                if (button != null)
                {
                    if (!Usable(button)) return $"\"{label}\" is disabled: nothing happened";
                    Player.Do(() => button.OnPointerClick(new PointerEventData(EventSystem.current)));
                    return button.onClick.ListenerCount > 0 ? "\n" : $"nothing listens to \"{label}\" (the scene would wire it): call its handler instead{Suggest(view, button.name)}\n";
                }
            }
            foreach (var view in Visible())
            {
                var target = Objects(view).Where(g => Named(g.transform, label)).SelectMany(g => g.GetComponents<IPointerClickHandler>()).FirstOrDefault();
                if (target != null) { Player.Do(() => target.OnPointerClick(new PointerEventData(EventSystem.current))); return "\n"; }
            }
            return $"nothing labelled or named \"{label}\" can be tapped on the screen";
        }

        static string Suggest(MonoBehaviour view, string buttonName) =>
            Handlers(view.GetType()).FirstOrDefault(m => Same(m.Name, buttonName + "Tapped") || Same(m.Name, buttonName.Replace("Button", "") + "ButtonTapped")) is MethodInfo m ? ", e.g. " + m.Name : "";

        static string TypeInto(string name, string text)
        {
            if (name.Length == 0) return "type takes a field's name and the text, e.g. type emailInputField ann@example.com";
            foreach (var view in Visible())
            {
                var fields = Objects(view).SelectMany(g => g.GetComponents<TMP_InputField>()).ToList();
                var field = fields.FirstOrDefault(f => Same(InputName(f), name)) ?? fields.FirstOrDefault(f => UnderNamed(f.transform, view.transform, name));
                if (field == null) continue;
                bool typed = false;
                Player.Do(() => typed = field.TypeText(text));
                return typed ? "\n" : $"{name} can't be typed into now ({(field.readOnly ? "read-only" : "disabled")})";
            }
            return $"no input field named \"{name}\" on the screen";
        }

        static string Set(string name, string value)
        {
            foreach (var view in Visible())
            {
                var control = Objects(view).SelectMany(g => g.GetComponents<Selectable>())
                    .FirstOrDefault(s => s is Toggle or TMP_Dropdown or Slider or Scrollbar && UnderNamed(s.transform, view.transform, name));
                if (control == null) continue;
                if (!Usable(control)) return $"{name} is disabled: nothing happened";
                bool isNumber = float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float number);
                switch (control)
                {
                    case Toggle t:
                        bool? on = value.ToLowerInvariant() switch { "on" or "true" or "1" or "yes" => true, "off" or "false" or "0" or "no" => false, _ => null };
                        if (on == null) return $"{name} is a toggle: set {name} on|off";
                        Player.Do(() => t.isOn = on.Value);
                        return "\n";
                    case TMP_Dropdown d:
                        int index = d.options.FindIndex(o => Same(o.text, value));
                        if (index < 0) index = d.options.FindIndex(o => o.text != null && o.text.StartsWith(value, StringComparison.OrdinalIgnoreCase));
                        if (index < 0 && int.TryParse(value, out int i) && i >= 0 && i < d.options.Count) index = i;
                        if (index < 0) return $"{name} has no option \"{value}\" (options: {Short(string.Join(", ", d.options.Select((o, k) => k + " " + o.text)))})";
                        Player.Do(() => d.value = index);
                        return "\n";
                    case Slider s when isNumber: Player.Do(() => s.value = number); return "\n";
                    case Scrollbar s when isNumber: Player.Do(() => s.value = number); return "\n";
                    default: return $"{name} takes a number";
                }
            }
            return $"no toggle, dropdown or slider named \"{name}\" on the screen";
        }

        // ---- handlers ----
        static readonly HashSet<string> messages = new() { "Awake", "Start", "Update", "LateUpdate", "OnEnable", "OnDisable", "OnDestroy", "Reset", "OnValidate" };

        /// <summary>The public methods the app declares on a type (its own and its app bases').</summary>
        static IEnumerable<MethodInfo> Handlers(Type type) => type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => IsAppType(m.DeclaringType) && !m.IsSpecialName && !m.IsGenericMethodDefinition);

        static string HandlersHelp()
        {
            var top = Visible().FirstOrDefault();
            if (top == null) return "";
            var declaring = ViewShape(top.GetType()).visible.DeclaringType;
            var names = Handlers(top.GetType()).Where(m => m.GetBaseDefinition().DeclaringType != declaring && !messages.Contains(m.Name))
                .Select(m => m.Name + (m.GetParameters().Length == 0 ? "" : " " + string.Join(" ", m.GetParameters().Select(p => "<" + p.Name + ">")))).Distinct();
            return $"\nHandlers of {top.name}: {string.Join(", ", names)}";
        }

        static string Call(string name, string[] args)
        {
            foreach (var view in Visible())
                if (Handlers(view.GetType()).Any(m => Same(m.Name, name))) return Invoke(view, view, name, args);
            var parts = Visible().SelectMany(v => Objects(v).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(c => c != v && c.isActiveAndEnabled)
                .Where(c => Handlers(c.GetType()).Any(m => Same(m.Name, name))).Select(c => (view: v, part: c))).ToList();
            if (parts.Count == 0) return $"unknown command, or no visible view or list cell has a handler \"{name}\" (type help)";
            if (args.Length == 0 || !int.TryParse(args[0], out int n))
                return parts.Count == 1 ? Invoke(parts[0].view, parts[0].part, name, args) : $"{parts.Count} {parts[0].part.GetType().Name}s have {name}: say which, e.g. {name} 1";
            if (n < 1 || n > parts.Count) return $"there {(parts.Count == 1 ? "is 1" : "are " + parts.Count)} with {name}: pick 1..{parts.Count}";
            return Invoke(parts[n - 1].view, parts[n - 1].part, name, args.Skip(1).ToArray());
        }

        static string Invoke(MonoBehaviour view, MonoBehaviour target, string name, string[] args)
        {
            string why = null;
            foreach (var m in Handlers(target.GetType()).Where(m => Same(m.Name, name)).OrderBy(m => Math.Abs(m.GetParameters().Length - args.Length)))
            {
                var ps = m.GetParameters();
                var words = args.ToList();
                if (ps.Length > 0 && words.Count > ps.Length && ps[^1].ParameterType == typeof(string))
                    words = words.Take(ps.Length - 1).Append(string.Join(" ", words.Skip(ps.Length - 1))).ToList();
                if (words.Count > ps.Length || words.Count < ps.Count(p => !p.IsOptional)) { why ??= $"{m.Name} takes {Signature(m)}"; continue; }
                var values = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                    if (i >= words.Count) values[i] = ps[i].DefaultValue;
                    else if (!Convert(words[i], ps[i].ParameterType, view, target, out values[i])) { why = $"can't read \"{words[i]}\" as the {ps[i].ParameterType.Name} {ps[i].Name} of {m.Name} ({Signature(m)})"; ok = false; }
                if (!ok) continue;
                Player.Do(() => m.Invoke(target, values));
                return "\n";
            }
            return why;
        }

        static string Signature(MethodInfo m) => m.GetParameters().Length == 0 ? "no arguments" : string.Join(" ", m.GetParameters().Select(p => $"<{p.Name}: {p.ParameterType.Name}>"));

        static bool Convert(string word, Type type, MonoBehaviour view, MonoBehaviour target, out object value)
        {
            value = null;
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(string)) { value = word; return true; }
            if (type == typeof(int) && int.TryParse(word, out int i)) { value = i; return true; }
            if (type == typeof(long) && long.TryParse(word, out long l)) { value = l; return true; }
            if (type == typeof(float) && float.TryParse(word, NumberStyles.Float, inv, out float f)) { value = f; return true; }
            if (type == typeof(double) && double.TryParse(word, NumberStyles.Float, inv, out double d)) { value = d; return true; }
            if (type == typeof(bool) && (Same(word, "on") || Same(word, "off") || bool.TryParse(word, out _))) { value = Same(word, "on") || Same(word, "true"); return true; }
            if (type.IsEnum && Enum.TryParse(type, word, true, out var e)) { value = e; return true; }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var found = new[] { target, view }.SelectMany(o => Objects(o).SelectMany(g => g.components)).Where(c => type.IsInstanceOfType(c) && !c.destroyed)
                    .FirstOrDefault(c => c is Button b ? Same(LabelText(b), word) || Same(b.name, word) : Named(c.transform, word));
                value = found;
                return found != null;
            }
            return false;
        }
    }
}
