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
  tap <label>                 tap the button with that label (top view first), or a tappable object by name
                              (side menu: tap WOK; a/b names b inside a: tap uiBottomMenu/WOK)
  <Handler> [args]            call a view's public method, e.g. LoginButtonTapped (an alert: tap YES)
  <Handler> <n> [args]        call it on the n-th list cell (or other part) of the visible views that has it
  type <name> <text>          type into the input field named so (or inside the object named so); text may be empty
  set <name> on|off           set a toggle;  set <name> <option|index> a dropdown;  set <name> <number> a slider
  wait <seconds>              let that much time pass
  help, quit
On the screen: [ label ] a button (""disabled"" when it can't be tapped; [ name ] on|off a switch it flips), ( name ) a tappable object,
name = ""text"" an input field, name: on|off a toggle, name: ""option"" (value i of n options) a dropdown, name: 0.5 a slider.";

        /// <summary>Prints the screen after the start has settled, then takes typed lines until "quit" or the end of input.</summary>
        public static void Run()
        {
            LogToFile();
            Watch();
            Console.WriteLine(Screen());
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

        static string logPath;

        /// <summary>Debug.Log lines go to wok.log under Application.persistentDataPath; with WOK_LOG=console warnings and errors are printed too.</summary>
        static void LogToFile()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            logPath = Path.Combine(Application.persistentDataPath, "wok.log");
            var log = new StreamWriter(new FileStream(logPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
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
            float start = Player.time, until = start + minSeconds;
            while (Player.time - start < MaxSeconds)
            {
                if (Player.Busy) until = Math.Max(until, Player.time + QuietSeconds);
                else if (Player.time >= until - 1e-4f) break;
                Player.Frame();
            }
        }

        // ---- the views ----
        static (PropertyInfo visible, PropertyInfo camera) ViewShape(Type t)
        {
            if (viewTypes.TryGetValue(t, out var shape)) return shape;
            var props = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            var (visible, camera) = (props.FirstOrDefault(p => p.Name == "IsVisible" && p.PropertyType == typeof(bool)), props.FirstOrDefault(p => p.Name == "camera" && p.PropertyType == typeof(Camera)));
            return viewTypes[t] = visible != null && camera != null ? (visible, camera) : default;
        }

        static List<MonoBehaviour> Views()
        {
            if (seenObjects != GameObject.all.Count || views.Any(v => v.destroyed))
            {
                views = GameObject.all.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<MonoBehaviour>())
                    .Where(c => !c.destroyed && (ViewShape(c.GetType()).visible != null || IsScenePanel(c))).ToList();
                seenObjects = GameObject.all.Count;
            }
            return views;
        }

        /// <summary>A panel of a scene loaded later (the AR scenes): an app script on a child of a root canvas that holds no view.</summary>
        static bool IsScenePanel(MonoBehaviour c) => IsAppType(c.GetType()) && c.transform.parent is { parent: null } root && root.gameObject.GetComponent<Canvas>() != null
            && !root.gameObject.components.Any(m => m is MonoBehaviour && ViewShape(m.GetType()).visible != null);
        /// <summary>
        /// A view counts as shown from its objects' active state and IsVisible alone. A CanvasGroup
        /// at alpha 0 or a disabled Canvas doesn't hide it here, though on a device nothing of it
        /// would be seen.
        /// </summary>
        static bool IsShown(MonoBehaviour v) => !v.destroyed && v.gameObject.activeInHierarchy && (ViewShape(v.GetType()).visible?.GetValue(v) as bool? ?? true);
        static float Depth(MonoBehaviour v) => (ViewShape(v.GetType()).camera?.GetValue(v) as Camera)?.depth ?? 0f;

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
            // Views are ordered by their camera's depth and then by when they were shown. The
            // canvases' sortingOrder is not consulted, though Unity draws canvases on one camera
            // by sorting order.
            return Views().Where(IsShown).OrderByDescending(Depth).ThenByDescending(v => shownAt.GetValueOrDefault(v)).ToList();
        }

        /// <summary>Active objects of a view in hierarchy order.</summary>
        static IEnumerable<GameObject> Objects(MonoBehaviour view) => Walk(view.transform).Select(t => t.gameObject);
        static IEnumerable<Transform> Walk(Transform t) => t.gameObject.activeInHierarchy ? t.children.ToList().SelectMany(Walk).Prepend(t) : Enumerable.Empty<Transform>();

        static TMP_Text Label(Button b) => b.GetComponentsInChildren<TMP_Text>(true).FirstOrDefault();
        /// <summary>A switch: an app part on the button's object keeps its state in a public bool IsOn (the device shows it by a sprite).</summary>
        static string Switch(Button b) => b.gameObject.components.Where(c => IsAppType(c.GetType())).Select(c => c.GetType().GetField("IsOn")?.GetValue(c))
            .OfType<bool>().Select(on => on ? " on" : " off").FirstOrDefault() ?? "";
        static string LabelText(Button b) => Label(b)?.text is { Length: > 0 } s ? s : b.name;
        static bool Usable(Selectable s) => s.isActiveAndEnabled && s.IsInteractable();
        static bool IsAppType(Type t) => t.Assembly != typeof(MonoBehaviour).Assembly && t != typeof(object);
        /// <summary>An input field is named by the app's wrapper around it (UIInputField), else by its own object.</summary>
        static string InputName(TMP_InputField f) => f.transform.parent is Transform p && p.parent != null
            && p.gameObject.components.Any(c => c is MonoBehaviour && IsAppType(c.GetType()) && ViewShape(c.GetType()).visible == null) ? p.name : f.name;
        static string Short(string s) => s.Length > MaxText ? s[..MaxText] + "..." : s;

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
                int start = sb.Length;
                var skip = new HashSet<Object>();
                string previous = "";
                foreach (var go in Objects(view))
                    foreach (var c in go.components.ToArray())
                    {
                        if (c.destroyed || skip.Contains(c) || (c is Behaviour b && !b.enabled)) continue;
                        string line = Describe(c, skip);
                        if (line == null) continue;
                        if (line.StartsWith("( ") && previous.StartsWith("( ")) { sb.Length -= Environment.NewLine.Length; sb.Append(' ').AppendLine(line); }
                        else sb.Append("  ").AppendLine(line.Replace("\n", "\n    "));
                        previous = line;
                    }
                if (sb.Length == start) sb.AppendLine($"  (no texts or controls; its handlers: {string.Join(", ", ViewHandlers(view).Select(Usage).Distinct())})");
            }
            return sb.ToString().TrimEnd();
        }

        static string Describe(Component c, HashSet<Object> skip)
        {
            switch (c)
            {
                case Button b:
                    if (Label(b) is TMP_Text label) skip.Add(label);
                    return "[ " + LabelText(b) + " ]" + Switch(b) + (Usable(b) ? "" : " disabled");
                case TMP_InputField f:
                    foreach (var t in f.GetComponentsInChildren<TMP_Text>(true)) skip.Add(t);
                    if (f.textComponent != null) skip.Add(f.textComponent);
                    if (f.placeholder != null) skip.Add(f.placeholder);
                    string value = f.inputType == TMP_InputField.InputType.Password ? new string('*', f.text.Length) : f.text;
                    return InputName(f) + " = \"" + Short(value) + "\"" + (f.readOnly ? " read-only" : Usable(f) ? "" : " disabled");
                case TMP_Dropdown d:
                    skip.Add(d.captionText);
                    string caption = d.options.Count == 0 ? "" : d.options[Math.Clamp(d.value, 0, d.options.Count - 1)].text;
                    return $"{d.name}: \"{caption}\" (value {d.value} of {d.options.Count} options)" + (Usable(d) ? "" : " disabled");
                case Toggle t: return t.name + ": " + (t.isOn ? "on" : "off") + (Usable(t) ? "" : " disabled");
                case Slider s: return s.name + ": " + s.value.ToString("0.###", CultureInfo.InvariantCulture);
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
            string command = words[0].ToLowerInvariant(), rest = After(line, words[0]);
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
                Debug.LogException(ex);
                reply = Thrown(ex, 1);
            }
            if (reply == null || !reply.EndsWith("\n")) return reply;
            reply = reply.TrimStart('\n');
            Settle();
            int thrown = Player.Exceptions.Count - errors;
            if (thrown > 0) reply += Thrown(Player.Exceptions[^1], thrown);
            return reply + Screen();
        }

        /// <summary>One line about exceptions the app threw: the last one's type and where (the details are in the log).</summary>
        static string Thrown(Exception ex, int count)
        {
            var at = new System.Diagnostics.StackTrace(ex).GetFrames().Select(f => f.GetMethod()).FirstOrDefault(m => m?.DeclaringType != null && IsAppType(m.DeclaringType));
            return $"! the app threw {ex.GetType().Name}{(at == null ? "" : " in " + at.DeclaringType.Name + "." + at.Name)}: {Short(ex.Message)}{(count > 1 ? $" ({count} exceptions)" : "")}\n";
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
                // The button is found by its label and clicked directly, with no raycast. So a tap
                // reaches it even where, on a device, another view's graphics would lie over it
                // and take the touch.
                var button = Objects(view).SelectMany(g => g.GetComponents<Button>()).FirstOrDefault(b => Same(LabelText(b), label));
                if (button != null)
                {
                    if (!Usable(button)) return $"\"{label}\" is disabled: nothing happened";
                    Player.Do(() => button.OnPointerClick(new PointerEventData(EventSystem.current)));
                    return button.onClick.ListenerCount > 0 ? "\n" : $"nothing listens to \"{label}\" (the scene would wire it): call its handler instead{Suggest(view, button)}\n";
                }
            }
            foreach (var view in Visible())
            {
                // The event system hands the tap to every click handler on the object (a package cell's toggle and its purchase button).
                var target = Objects(view).FirstOrDefault(g => Named(g.transform, label) && g.GetComponents<IPointerClickHandler>().Length > 0);
                if (target != null) { Player.Do(() => { foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(EventSystem.current)); }); return "\n"; }
            }
            return $"nothing labelled or named \"{label}\" can be tapped on the screen";
        }

        static string Suggest(MonoBehaviour view, Button button)
        {
            var named = Handlers(view.GetType()).FirstOrDefault(m => m.GetParameters().Length == 0 && (Same(m.Name, button.name + "Tapped") || Same(m.Name, button.name.Replace("Button", "") + "ButtonTapped")));
            return named != null ? ", e.g. " + named.Name : "";
        }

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
                        if (index < 0 && int.TryParse(value, out int i) && i >= 0 && i < d.options.Count) index = i;
                        if (index < 0) index = d.options.FindIndex(o => o.text != null && o.text.StartsWith(value, StringComparison.OrdinalIgnoreCase));
                        if (index < 0) return $"{name} has no option \"{value}\" (options: {Short(string.Join(", ", d.options.Select((o, k) => k + " " + o.text)))})";
                        Player.Do(() => d.value = index);
                        return "\n";
                    case Slider or Scrollbar when isNumber: Player.Do(() => { if (control is Slider s) s.value = number; else ((Scrollbar)control).value = number; }); return "\n";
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

        /// <summary>A view's handlers, without the view steps and engine messages every view has.</summary>
        static IEnumerable<MethodInfo> ViewHandlers(MonoBehaviour view) =>
            Handlers(view.GetType()).Where(m => m.GetBaseDefinition().DeclaringType != ViewShape(view.GetType()).visible?.DeclaringType && !messages.Contains(m.Name));
        static string Usage(MethodInfo m) => m.Name + string.Concat(m.GetParameters().Select(p => " <" + p.Name + ">"));

        /// <summary>The handlers of the visible views, and the Tapped/Changed handlers of the cells and parts inside them.</summary>
        static string HandlersHelp()
        {
            var sb = new StringBuilder();
            foreach (var view in Visible())
            {
                sb.Append($"\n{view.name}: {string.Join(", ", ViewHandlers(view).Select(Usage).Distinct())}");
                foreach (var part in Objects(view).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(c => c != view && c.isActiveAndEnabled).GroupBy(c => c.GetType()))
                {
                    var handlers = Handlers(part.Key).Where(m => m.Name.EndsWith("Tapped") || m.Name.EndsWith("Changed")).Select(Usage).Distinct().ToList();
                    if (handlers.Count > 0) sb.Append($"\n  {part.Count()} x {part.Key.Name}: {string.Join(", ", handlers)}");
                }
            }
            return (sb.Length == 0 ? "" : "\nHandlers on the screen:" + sb) + (logPath == null ? "" : "\nThe app's log: " + logPath);
        }

        static string Call(string name, string[] args)
        {
            var parts = Visible().SelectMany(v => Objects(v).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(c => c != v && c.isActiveAndEnabled)
                .Where(c => Handlers(c.GetType()).Any(m => Same(m.Name, name))).Select(c => (view: v, part: c))).ToList();
            foreach (var view in Visible())
                if (Handlers(view.GetType()).Any(m => Same(m.Name, name)))
                {
                    // "<Handler> <n>" that the view's handler of that name can't take reaches the n-th part that has it.
                    string reply = Invoke(view, view, name, args);
                    if (reply == "\n" || parts.Count == 0 || args.Length == 0 || !int.TryParse(args[0], out _)) return reply;
                    break;
                }
            if (parts.Count == 0) return $"unknown command, or no visible view or list cell has a handler \"{name}\" (type help)";
            if (args.Length == 0 || !int.TryParse(args[0], out int n))
                return parts.Count == 1 ? Invoke(parts[0].view, parts[0].part, name, args) : $"{parts.Count} parts have {name} ({string.Join(", ", parts.Select(p => p.part.GetType().Name).Distinct())}): say which, e.g. {name} 1";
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
                    else if (!Parse(words[i], ps[i].ParameterType, view, target, out values[i])) { why = $"can't read \"{words[i]}\" as the {ps[i].ParameterType.Name} {ps[i].Name} of {m.Name} ({Signature(m)})"; ok = false; }
                if (!ok) continue;
                // Handlers are called by reflection rather than through an input event. So checks
                // that a tapped control would make, such as whether it is interactable, are not
                // applied.
                Player.Do(() => { if (m.Invoke(target, values) is System.Collections.IEnumerator routine) target.StartCoroutine(routine); });
                return "\n";
            }
            return why;
        }

        static string Signature(MethodInfo m) => m.GetParameters().Length == 0 ? "no arguments" : string.Join(" ", m.GetParameters().Select(p => $"<{p.Name}: {p.ParameterType.Name}>"));

        static bool Parse(string word, Type type, MonoBehaviour view, MonoBehaviour target, out object value)
        {
            value = null;
            if (type == typeof(string)) { value = word; return true; }
            if (type.IsPrimitive && type != typeof(bool) && type != typeof(char) || type == typeof(decimal))
                try { value = System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture); return true; } catch (Exception) { return false; }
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
