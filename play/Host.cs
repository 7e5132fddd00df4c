using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DoozyUI;
using StubEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The host's part: builds the scenes (Scenes), starts the game and plays the action lines of
    /// the README's "Start" on it.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Each flag flips once per process, so Boot and Start run their work at most once however
        /// many actions call them.
        /// </summary>
        static bool booted;
        static bool started;

        /// <summary>True after `quit`.</summary>
        public static bool Stopped { get; private set; }

        /// <summary>
        /// Registers the prefabs and both scenes once; it is called again by every action that
        /// starts the game, and a repeat returns at once.
        /// </summary>
        public static void Boot()
        {
            if (booted)
            {
                return;
            }
            booted = true;
            Scenes.Register();
        }

        /// <summary>Loads scene 0 at the first action that needs the game running.</summary>
        static void Start()
        {
            Boot();
            if (started)
            {
                return;
            }
            started = true;
            // Only the first game action loads scene 0; `clock`, `pause`, `resume`, `state`,
            // `print` and `quit` never load it themselves.
            SceneManager.LoadScene(0);
        }

        /// <summary>
        /// The line is echoed as given, then split at its first space: "tap  MainUI/Gem 2" gives
        /// verb "tap" and rest "MainUI/Gem 2".
        /// </summary>
        public static void Do(string line)
        {
            Console.WriteLine("> " + line);
            line = line.Trim();
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "wait":
                    Start();
                    // Parsed with the invariant culture, so "1.5" reads the same on any machine
                    // locale.
                    Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    Start();
                    Tap(rest);
                    break;
                case "drag":
                    Start();
                    // Both ends are single words without spaces; a third word is ignored.
                    string[] ends = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Drag(ends[0], ends[1]);
                    break;
                case "touch":
                    Start();
                    // Two held frames at the middle of the screen, for screens that react to any
                    // touch.
                    Press(new Vector2(Screen.width / 2f, Screen.height / 2f), 2);
                    break;
                case "type":
                    Start();
                    int cut = rest.IndexOf(' ');
                    // The first word is the path and the rest of the line is the text, spaces
                    // included; with no second word the field is set to "".
                    TypeText(cut < 0 ? rest : rest.Substring(0, cut), cut < 0 ? "" : rest.Substring(cut + 1));
                    break;
                case "console":
                    Start();
                    // "close" is kept for hiding the console; any other rest is a console command,
                    // and a frame runs only when RunCommand returns true.
                    if (rest == "close")
                    {
                        Opencoding.Console.DebugConsole.Hide();
                    }
                    else if (Opencoding.Console.DebugConsole.RunCommand(rest))
                    {
                        Engine.Step();
                    }
                    break;
                case "clock":
                    // Offsets add up: "clock +1d" twice moves the clock two days ahead.
                    Engine.ClockOffset += ParseClock(rest);
                    break;
                case "pause":
                    Engine.SetPaused(true);
                    break;
                case "resume":
                    Engine.SetPaused(false);
                    break;
                case "state":
                    Console.Write(State());
                    break;
                case "print":
                    Print(rest);
                    break;
                case "quit":
                    Engine.Quit();
                    Stopped = true;
                    break;
                default:
                    Console.WriteLine("unknown action: " + verb);
                    break;
            }
        }

        /// <summary>
        /// "Main/Canvas/..." or "Battle/ContainerOnMerge/3": a scene name, a root object of that scene
        /// (or one it was built with that went to DontDestroyOnLoad), then a path below it (inactive
        /// objects included). Null when there is none.
        /// </summary>
        public static GameObject Find(string path)
        {
            // The limit of 3 keeps the rest of the path whole: "Main/Canvas/MainUI/Gem" gives
            // "Main", "Canvas" and "MainUI/Gem". A path with no slash has fewer than two parts and
            // finds nothing.
            string[] parts = path.Split('/', 3);
            if (parts.Length < 2)
            {
                return null;
            }
            var roots = new List<GameObject>();
            // Scene roots come first, then the roots recorded at build time, which still reach
            // objects moved to DontDestroyOnLoad. A root found both ways is just tried twice.
            Scene scene = SceneManager.GetSceneByName(parts[0]);
            if (scene.IsValid())
            {
                roots.AddRange(scene.GetRootGameObjects());
            }
            List<GameObject> built;
            if (Scenes.BuiltRoots.TryGetValue(parts[0], out built))
            {
                roots.AddRange(built);
            }
            foreach (GameObject root in roots)
            {
                // A recorded root can since have been destroyed; Unity's null check skips it.
                if (root == null || root.name != parts[1])
                {
                    continue;
                }
                // Several roots may share a name; the first whose path resolves wins.
                if (parts.Length == 2)
                {
                    return root;
                }
                Transform t = FindBelow(root.transform, parts[2]);
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>Transform.Find, where a step "Name[N]" is the N-th child of that name (list items cloned from one prefab).</summary>
        static Transform FindBelow(Transform t, string path)
        {
            foreach (string step in path.Split('/'))
            {
                // "Item[2]" gives a bracket index of 4, n = 2 and the name "Item". The count
                // starts at 1, so "[0]" finds nothing.
                int bracket = step.EndsWith("]") ? step.LastIndexOf('[') : -1;
                int n = bracket < 0 ? 0 : int.Parse(step.Substring(bracket + 1, step.Length - bracket - 2), CultureInfo.InvariantCulture);
                // A plain step uses Transform.Find, which also reaches inactive children.
                Transform next = bracket < 0 ? t.Find(step) : null;
                for (int i = 0; i < t.childCount && next == null && n > 0; i++)
                {
                    // n counts the same-named children down; the loop stops at the N-th one.
                    if (t.GetChild(i).name == step.Substring(0, bracket) && --n == 0)
                    {
                        next = t.GetChild(i);
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        // ---- Finger

        static void Tap(string rest)
        {
            // A path may hold spaces ("MainUI/Gem/UIB - Task"); only a last word that is a number is N.
            int cut = rest.LastIndexOf(' ');
            // "Popup/Options/languageDropDown 2" gives the path and "2"; "MainUI/Gem/UIB - Task"
            // stays whole, as "Task" is no number. cut > 0 keeps a path before the number.
            string[] parts = cut > 0 && int.TryParse(rest.Substring(cut + 1), out _)
                ? new[] { rest.Substring(0, cut).TrimEnd(), rest.Substring(cut + 1) } : new[] { rest };
            GameObject go = Find(parts[0]);
            if (go == null)
            {
                Console.WriteLine("not found: " + parts[0]);
                return;
            }
            UIButton uiButton = go.GetComponent<UIButton>();
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            Dropdown dropdown = go.GetComponent<Dropdown>();
            // Priority is UIButton, Button, Toggle, Dropdown. An object with any of them never
            // falls back to a screen press, even when the widget is not live or a dropdown got no
            // N; a frame still runs.
            if (uiButton != null || button != null || toggle != null || dropdown != null)
            {
                if (uiButton != null)
                {
                    // UIButton is clicked without the Live check.
                    uiButton.ExecuteClick();
                }
                else if (button != null && Live(button))
                {
                    button.onClick.Invoke();
                }
                else if (toggle != null && Live(toggle))
                {
                    // Setting isOn raises the toggle's onValueChanged, as a tap would.
                    toggle.isOn = !toggle.isOn;
                }
                else if (dropdown != null && Live(dropdown) && parts.Length > 1)
                {
                    // N is an index into the dropdown's options; setting value raises
                    // onValueChanged.
                    dropdown.value = int.Parse(parts[1], CultureInfo.InvariantCulture);
                }
                Engine.Step();
                return;
            }
            // Objects without a widget, such as board slots, get a finger press at their screen
            // point.
            Press(ScreenPoint(go), 2);
        }

        /// <summary>A real finger would reach it: active, enabled and interactable.</summary>
        static bool Live(Selectable s)
        {
            return s.gameObject.activeInHierarchy && s.enabled && s.interactable;
        }

        /// <summary>Finger down at the point, held for a few frames, lifted there.</summary>
        static void Press(Vector2 point, int frames)
        {
            Engine.Touch(0, point);
            for (int i = 0; i < frames; i++)
            {
                // The finger is held for `frames` steps; two more steps follow the lift, so the
                // next action starts after the release has been handled.
                Engine.Step();
            }
            Engine.Touch(2, point);
            Engine.Step();
            Engine.Step();
        }

        static void Drag(string from, string to)
        {
            GameObject a = Find(from);
            GameObject b = Find(to);
            if (a == null || b == null)
            {
                Console.WriteLine("not found: " + (a == null ? from : to));
                return;
            }
            Vector2 start = ScreenPoint(a);
            Vector2 end = ScreenPoint(b);
            Engine.Touch(0, start);
            Engine.Step();
            Engine.Step();
            // Eight moves, one per frame: from (100, 100) to (300, 100) the finger passes x = 125,
            // 150, … 300, so the last move lands on the end.
            const int moves = 8;
            for (int i = 1; i <= moves; i++)
            {
                Engine.Touch(1, Vector2.Lerp(start, end, i / (float)moves));
                Engine.Step();
            }
            Engine.Step();
            Engine.Touch(2, end);
            Engine.Step();
            Engine.Step();
        }

        static Vector2 ScreenPoint(GameObject go)
        {
            // Camera.main needs a camera tagged MainCamera; GameManager.MainCamera is used when
            // there is none.
            Camera camera = Camera.main != null ? Camera.main : GameManager.MainCamera;
            Vector3 p = camera.WorldToScreenPoint(go.transform.position);
            // The depth in z is dropped; only the screen x and y are used.
            return new Vector2(p.x, p.y);
        }

        static void TypeText(string path, string text)
        {
            GameObject go = Find(path);
            // The path may name the field or an object above it. An inactive or non-interactable
            // field is refused as a finger could not use it.
            InputField field = go != null ? go.GetComponentInChildren<InputField>() : null;
            if (field == null || !field.gameObject.activeInHierarchy || !field.interactable)
            {
                Console.WriteLine("no text field at " + path);
                return;
            }
            field.text = text;
            // The text is set first, then onEndEdit gets it, as after a finished edit.
            field.onEndEdit.Invoke(text);
            Engine.Step();
        }

        static TimeSpan ParseClock(string text)
        {
            // The last character is the unit and is always cut off: d, h and m, anything else
            // (such as "s") seconds. "+1.5d" gives 1.5 days, "-2h" minus two hours.
            text = text.Trim().TrimStart('+');
            double n = double.Parse(text.Substring(0, text.Length - 1), CultureInfo.InvariantCulture);
            switch (text[text.Length - 1])
            {
                case 'd':
                    return TimeSpan.FromDays(n);
                case 'h':
                    return TimeSpan.FromHours(n);
                case 'm':
                    return TimeSpan.FromMinutes(n);
                default:
                    return TimeSpan.FromSeconds(n);
            }
        }

        // ---- Looking

        static string State()
        {
            var s = new StringBuilder();
            s.AppendLine("gold " + SaveData.GOLD.GetGold());
            s.AppendLine("gems " + SaveData.GEM.VALUE);
            s.AppendLine("mission level " + SaveData.MISSION_LEVEL.VALUE);
            // Printed as leaps plus one, so no leap reads "world 1".
            s.AppendLine("world " + (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE + 1));
            s.AppendLine("tutorial phase " + SaveData.TUTORIAL_PHASE.VALUE);
            s.AppendLine("premium " + (SaveData.IS_PREMIUM_USER.VALUE ? "yes" : "no"));
            s.AppendLine("speed x2 time " + SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE
                + ", attack x2 time " + SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE
                + ", auto merge time " + SaveData.ADS_AUTO_MERGE_TIME.VALUE
                + ", coin x2 time " + SaveData.ADS_DOUBLE_COIN_TIME.VALUE);
            Slots(s, "merge", "ContainerOnMerge");
            Slots(s, "turret", "ContainerOnTurret");
            GameManager gm = GameManager.Instance;
            // Stays 0 until GameManager, its MissionManager and the enemy list exist.
            int enemies = gm != null && gm.MissionManager != null && gm.MissionManager.enemyList != null
                ? gm.MissionManager.enemyList.Count : 0;
            s.AppendLine("enemies alive " + enemies);
            var visible = new List<string>();
            foreach (UIElement e in UIManager.GetVisibleUIElements())
            {
                // Only elements whose objects are active in the hierarchy are listed.
                if (e.gameObject.activeInHierarchy)
                {
                    visible.Add(e.elementCategory + "/" + e.elementName);
                }
            }
            s.AppendLine("visible ui " + string.Join(", ", visible));
            return s.ToString();
        }

        /// <summary>One line per board, runs of equal slots together: "merge slots (4 open): 0 yellow 2, 1-3 empty, 4-15 locked".</summary>
        static void Slots(StringBuilder s, string label, string tag)
        {
            // FindGameObjectWithTag finds only active objects; without the board, as before Battle
            // is loaded, no line is written.
            GameObject parent = GameObject.FindGameObjectWithTag(tag);
            if (parent == null)
            {
                return;
            }
            int open = 0;
            var runs = new List<string>();
            string last = null;
            int first = 0;
            int count = parent.transform.childCount;
            // The loop runs one step past the last child with `what` null, so the final run is
            // written.
            for (int i = 0; i <= count; i++)
            {
                string what = null;
                if (i < count)
                {
                    CubeContainer c = parent.transform.GetChild(i).GetComponent<CubeContainer>();
                    // A child without a CubeContainer counts as locked.
                    if (c == null || c.Locked)
                    {
                        what = "locked";
                    }
                    else
                    {
                        open++;
                        what = c.Cube != null ? CubeSetting.StringFromColorType(c.Cube.ColorType) + " " + c.Cube.CubeLevel : "empty";
                    }
                }
                // Yellow 2, three empty and twelve locked slots give "0 yellow 2, 1-3 empty, 4-15
                // locked" and 4 open. With no children nothing is written after the colon.
                if (what != last || i == count)
                {
                    if (last != null)
                    {
                        // A run of one slot shows its index alone, a longer run "first-last".
                        runs.Add((first == i - 1 ? first.ToString() : first + "-" + (i - 1)) + " " + last);
                    }
                    last = what;
                    first = i;
                }
            }
            s.AppendLine(label + " slots (" + open + " open): " + string.Join(", ", runs));
        }

        static void Print(string path)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                Console.WriteLine("not found: " + path);
                return;
            }
            // Without includeInactive only active objects are searched, and disabled text
            // components are skipped below.
            foreach (Component c in go.GetComponentsInChildren<Component>())
            {
                string text = null;
                if (c is Text t)
                {
                    text = t.text;
                }
                else if (c is TMPro.TextMeshProUGUI tmp)
                {
                    text = tmp.text;
                }
                else if (c is SuperTextMesh stm)
                {
                    text = stm.text;
                }
                if (text != null && ((Behaviour)c).enabled)
                {
                    Console.WriteLine(RelativePath(go.transform, c.transform) + ": " + text);
                }
            }
            // The FPS counter draws with OnGUI on its object, not in a text component.
            ShowFPS_OnGUI fps = go.GetComponent<ShowFPS_OnGUI>();
            if (fps != null && fps.enabled)
            {
                Console.WriteLine("OnGUI: " + string.Join(", ", GUI.Labels));
            }
        }

        /// <summary>
        /// The path below `root`, without the root's name: a text on "Options/MusicLabel" under
        /// Options prints "MusicLabel", and the root itself prints its own name.
        /// </summary>
        static string RelativePath(Transform root, Transform t)
        {
            string path = t.name;
            while (t != root && t.parent != null && t.parent != root)
            {
                t = t.parent;
                path = t.name + "/" + path;
            }
            return path;
        }
    }
}
