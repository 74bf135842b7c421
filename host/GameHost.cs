/*
 * Turns typed command lines into simulated input for the game and answers each with what happened.
 * Start resets the world with Engine.Reset and ResetGameStatics, makes a new host the static
 * Current and loads scene 0. Run then sends each line through Execute, which plays it as touches,
 * pointer clicks, drags, key presses, waits or focus changes, each advanced by Engine.Frame or
 * Engine.Run. Look builds a text picture of the screen by walking Engine.AllObjects and grouping
 * active texts, buttons and draggable items under their nearest panel. The one Engine.Logged
 * handler adds each log line to Current's list, and AppendNewLog prints only the lines past the
 * _shown cursor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using ClickerFishing.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ClickerFishing.Host
{
    /// <summary>
    /// Does the engine's part: starts the game (scene 0, which moves on to scene 1 by itself) and
    /// plays the player's typed commands, one a line, as input frames. Every command answers the
    /// text it shows, followed by the log lines the game and the stand-ins wrote meanwhile.
    /// One host runs at a time; a new Start resets the world (a fresh process, as far as the
    /// engine stand-in and the game's statics go).
    /// </summary>
    public sealed class GameHost
    {
        /// <summary>
        /// Start writes dataDir into this variable before Engine.Reset runs and before
        /// Application.persistentDataPath is read.
        /// </summary>
        public const string DataVariable = "CLICKERFISHING_DATA";

        /// <summary>
        /// Execute prints this for any verb it does not know; each verb listed here has a case in
        /// Execute.
        /// </summary>
        public const string Help =
            "commands: look | tap | tap X Y | tap slot N | click NAME | drag NAME slot N | drag slot M slot N | " +
            "key NAME | wait S | leave | return | quit";

        /// <summary>
        /// Lets SetStatic reach the private static fields of the game's classes by name.
        /// </summary>
        private const BindingFlags AnyStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Lets HudLine read the private instance fields of HUD and UIManager.
        /// </summary>
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Static, so the Engine.Logged handler is added once per process however many hosts Start
        /// creates. The handler goes through Current, so each line reaches the newest host.
        /// </summary>
        private static bool _subscribed;

        /// <summary>
        /// Grows for the whole life of the host and is never cleared; _shown marks how much of it
        /// has already been printed.
        /// </summary>
        private readonly List<string> _log = new List<string>();
        /// <summary>
        /// Index of the first line in _log not yet printed. It only moves forward in AppendNewLog,
        /// so each line is printed once.
        /// </summary>
        private int _shown;

        /// <summary>
        /// Private, so a host can only come from Start, which also makes it Current.
        /// </summary>
        private GameHost()
        {
        }

        /// <summary>The host that receives the log; the last one started.</summary>
        public static GameHost Current { get; private set; }

        /// <summary>The folder the game saves in (Application.persistentDataPath).</summary>
        public string DataPath { get; private set; }

        /// <summary>True after `quit`.</summary>
        public bool HasQuit { get; private set; }

        /// <summary>Every log line since Start, in order.</summary>
        public IReadOnlyList<string> Log => _log;

        /// <summary>What the start printed (the data folder and the log of the first scene).</summary>
        public string StartOutput { get; private set; }

        /// <summary>
        /// Starts the game as the engine does. dataDir (when given) becomes CLICKERFISHING_DATA,
        /// the folder the game saves in; otherwise the variable or the stand-in's default holds.
        /// </summary>
        public static GameHost Start(string dataDir = null, float timeStep = Engine.DefaultTimeStep)
        {
            // A null or empty dataDir leaves the variable alone, so a value already in the process
            // environment still holds.
            if (!string.IsNullOrEmpty(dataDir))
            {
                Environment.SetEnvironmentVariable(DataVariable, dataDir);
            }

            // A fresh world: the stand-in's objects and statics, then the game's own statics.
            Engine.Reset();
            // Runs after Engine.Reset, so the Resources.Load inside it runs against the freshly
            // reset engine.
            ResetGameStatics();

            var host = new GameHost();
            // Current is switched before the scene loads, so lines logged while scene 0 starts
            // land in this host's list and not in an older host's.
            Current = host;
            // The handler captures only Current, so one subscription serves every later host.
            // Subscribing on each Start would add every line once per subscription.
            if (!_subscribed)
            {
                Engine.Logged += line => Current?._log.Add(line);
                _subscribed = true;
            }

            Engine.TimeStep = timeStep;
            // Read once here and kept. A later change to the variable does not update DataPath.
            host.DataPath = Application.persistentDataPath;

            var output = new StringBuilder();
            output.AppendLine("data: " + host.DataPath);
            // A failure while registering or loading scenes goes to Engine.ReportException instead
            // of escaping. Start still returns a host, and StartOutput carries the data line and
            // whatever was logged.
            try
            {
                Scenes.Register();
                SceneManager.LoadScene(0);
            }
            catch (Exception ex)
            {
                Engine.ReportException("scene 0", ex);
            }
            // Prints the log lines written so far and moves _shown past them, so the first Run
            // does not repeat them.
            host.AppendNewLog(output);
            host.StartOutput = output.ToString().TrimEnd('\n', '\r');
            return host;
        }

        /// <summary>Runs one command line and answers what it shows, then the new log lines.</summary>
        public string Run(string command)
        {
            var output = new StringBuilder();
            // A null command counts as empty. Nothing runs, but the log lines written since the
            // last call are still returned.
            string line = (command ?? string.Empty).Trim();
            if (line.Length > 0)
            {
                // Any exception from a command becomes an "error:" line with its type name and
                // message, so one bad command does not end the session. The new log lines are
                // still added after it.
                try
                {
                    Execute(line, output);
                }
                catch (Exception ex)
                {
                    output.AppendLine("error: " + ex.GetType().Name + ": " + ex.Message);
                }
            }
            AppendNewLog(output);
            return output.ToString().TrimEnd('\n', '\r');
        }

        private void Execute(string line, StringBuilder output)
        {
            // Null separators split on any whitespace, and empty entries are dropped. The line is
            // trimmed and non-empty, so words[0] exists: "tap   slot 3" gives tap, slot, 3.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Only the verb ignores case here. Object names after click or drag are later compared
            // exactly as typed.
            string verb = words[0].ToLowerInvariant();
            switch (verb)
            {
                case "look":
                    output.AppendLine(Look());
                    break;
                case "tap":
                    RunTap(words, output);
                    break;
                case "click":
                    if (words.Length < 2)
                    {
                        output.AppendLine("error: click NAME");
                        break;
                    }
                    // The words after the verb are joined again with single spaces, so a name
                    // containing spaces can be clicked. Several spaces typed in a row become one.
                    Click(string.Join(" ", words.Skip(1)), output);
                    break;
                case "drag":
                    RunDrag(words, output);
                    break;
                case "key":
                    if (words.Length != 2)
                    {
                        output.AppendLine("error: key NAME");
                        break;
                    }
                    PressKey(words[1], output);
                    break;
                case "wait":
                    float seconds;
                    // Parsed with the invariant culture, so "2.5" reads the same under any locale.
                    // A missing, unparsable or negative value is refused before any time passes.
                    if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
                    {
                        output.AppendLine("error: wait S (seconds, e.g. 2.5)");
                        break;
                    }
                    // Time.time is read after Engine.Run, so the answer shows the clock the wait
                    // reached.
                    Engine.Run(seconds);
                    output.AppendLine("waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s (t = " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s)");
                    break;
                case "leave":
                    Engine.SendApplicationFocus(false);
                    output.AppendLine("focus lost");
                    break;
                case "return":
                    Engine.SendApplicationFocus(true);
                    output.AppendLine("focus regained");
                    break;
                // Sends the same focus loss as leave and also sets HasQuit for the caller to read.
                // Execute itself goes on accepting commands.
                case "quit":
                    Engine.SendApplicationFocus(false);
                    HasQuit = true;
                    output.AppendLine("bye");
                    break;
                // An unknown verb prints the help text instead of an error line.
                default:
                    output.AppendLine(Help);
                    break;
            }
        }

        // ---------------------------------------------------------------- taps

        private void RunTap(string[] words, StringBuilder output)
        {
            if (words.Length == 1)
            {
                // Example: on a 1080 x 1920 screen the water point is (540, 576).
                Vector2 water = WaterPoint();
                Tap(water);
                output.AppendLine("tapped the water at " + Format(water));
                return;
            }
            // The "slot" form is tested before the X Y form, so "tap slot 3" never reaches the
            // float parse.
            if (words.Length == 3 && words[1].Equals("slot", StringComparison.OrdinalIgnoreCase))
            {
                string error;
                Vector2? point = SlotPoint(words[2], out error);
                if (point == null)
                {
                    output.AppendLine("error: " + error);
                    return;
                }
                Tap(point.Value);
                output.AppendLine("tapped slot " + words[2] + " at " + Format(point.Value));
                return;
            }
            float x, y;
            // Both coordinates must parse with the invariant culture. Anything else, including
            // four or more words, falls through to the usage line.
            if (words.Length == 3 && TryFloat(words[1], out x) && TryFloat(words[2], out y))
            {
                Tap(new Vector2(x, y));
                output.AppendLine("tapped " + Format(new Vector2(x, y)));
                return;
            }
            output.AppendLine("error: tap | tap X Y | tap slot N");
        }

        /// <summary>
        /// A finger down (Began) for one frame, lifted (Ended) the next, as InputManager reads a
        /// tap: the newest touch Began in the main view, touch 0 Began / Ended in the lake view.
        /// </summary>
        public static void Tap(Vector2 screenPoint)
        {
            // Earlier queued pointer actions are played out first, so this touch does not run in
            // the same frames as an unfinished click or drag.
            WaitForPointer();
            // Two frames at the same point, so the tap has no movement between the press and the
            // lift.
            Input.SetTouches(new Touch(screenPoint, TouchPhase.Began));
            Engine.Frame();
            Input.SetTouches(new Touch(screenPoint, TouchPhase.Ended));
            Engine.Frame();
        }

        /// <summary>A point on the water of the main view: the middle of the screen, a bit low.</summary>
        public static Vector2 WaterPoint()
        {
            // Follows the current Screen size. In screen coordinates y grows upward, so 0.3 puts
            // the point 30% of the height above the bottom edge.
            return new Vector2(Screen.width * 0.5f, Screen.height * 0.3f);
        }

        /// <summary>
        /// The grid's slots in the order GridManager made them: row by row from the top, each
        /// row left to right (index = y * gridWidth + x).
        /// </summary>
        public static List<GridSlot> Slots()
        {
            // Returns an empty list when there is no GridManager or its slots array is unset.
            // SlotPoint reports that as "no lake grid".
            var result = new List<GridSlot>();
            GridManager grid = Object.FindObjectOfType<GridManager>();
            if (grid == null || grid.slots == null)
            {
                return result;
            }
            // The outer loop runs over dimension 1 (rows) and the inner loop over dimension 0
            // (columns), so list index = y * width + x. Example: in a 5-wide grid, slots[2, 1] is
            // number 7.
            for (int y = 0; y < grid.slots.GetLength(1); y++)
            {
                for (int x = 0; x < grid.slots.GetLength(0); x++)
                {
                    // Null cells are added too, so the numbering stays aligned with the grid.
                    // Callers check each entry for null.
                    result.Add(grid.slots[x, y]);
                }
            }
            return result;
        }

        /// <summary>The screen point of slot n (its world position through Camera.main).</summary>
        public static Vector2? SlotScreenPoint(int n)
        {
            // The slot list is rebuilt on every call, so n always refers to the grid as it is now.
            List<GridSlot> slots = Slots();
            Camera camera = Camera.main;
            // Every failure gives null instead of an exception: a number outside the list, a null
            // cell, or no main camera.
            if (n < 0 || n >= slots.Count || slots[n] == null || camera == null)
            {
                return null;
            }
            // Only x and y are kept. The depth that WorldToScreenPoint returns is dropped.
            Vector3 p = camera.WorldToScreenPoint(slots[n].transform.position);
            return new Vector2(p.x, p.y);
        }

        /// <summary>
        /// Turns a typed slot number into a screen point. On failure it returns null, and error
        /// names the first check that failed, in the order they run.
        /// </summary>
        private static Vector2? SlotPoint(string word, out string error)
        {
            error = null;
            int n;
            // The Integer style allows a leading sign, so "-1" parses and is then refused by the
            // range check.
            if (!int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
            {
                error = "slot number expected, not " + word;
                return null;
            }
            int count = Slots().Count;
            if (count == 0)
            {
                error = "there is no lake grid in this scene";
                return null;
            }
            if (Camera.main == null)
            {
                error = "there is no main camera";
                return null;
            }
            if (n < 0 || n >= count)
            {
                error = "slot " + n + " out of range 0.." + (count - 1);
                return null;
            }
            // This can still be null when the cell itself is null, which is reported as the slot
            // being gone.
            Vector2? point = SlotScreenPoint(n);
            if (point == null)
            {
                error = "slot " + n + " is gone";
            }
            return point;
        }

        // ---------------------------------------------------------------- UI pointer

        private void Click(string name, StringBuilder output)
        {
            // The Button search runs first and supplies the error. Only if it finds no single
            // button is any object with an IPointerClickHandler tried, and that search's error is
            // discarded, so a failed click reports the button search's message.
            string error;
            // A button, or another object the pointer can click (a text with links, OpenHyperlink).
            GameObject target = FindOne(name, go => go.GetComponent<Button>() != null, "button", out error)
                ?? FindOne(name, go => go.GetComponent<IPointerClickHandler>() != null, "button", out _);
            if (target == null)
            {
                output.AppendLine("error: " + error);
                return;
            }
            Button button = target.GetComponent<Button>();
            // An object without a Button counts as pressable. A Button needs to be both enabled
            // and interactable. The click is sent either way; this only changes the note in the
            // answer.
            bool pressable = button == null || (button.enabled && button.interactable);
            // The cover is looked up before the click, so the answer describes what lay over the
            // target at the moment of the click.
            GameObject cover = EventSystem.Pointer.CoverOf(target);
            // Waiting before starts the click after earlier pointer actions. Waiting after lets it
            // play out, so what it causes is already logged when this command answers.
            WaitForPointer();
            EventSystem.Pointer.Click(target);
            WaitForPointer();
            output.AppendLine(cover != null ? PathOf(target) + " is covered: the click lands on " + PathOf(cover)
                : "clicked " + PathOf(target) + (pressable ? string.Empty : " (not interactable)"));
        }

        private void RunDrag(string[] words, StringBuilder output)
        {
            // drag slot M slot N: a finger on a placed tool, moved to another tile.
            if (words.Length == 5 && words[1].Equals("slot", StringComparison.OrdinalIgnoreCase) &&
                words[3].Equals("slot", StringComparison.OrdinalIgnoreCase))
            {
                // The second slot is parsed only if the first succeeded, so error always describes
                // the first slot that failed.
                string error;
                Vector2? from = SlotPoint(words[2], out error);
                Vector2? to = from == null ? null : SlotPoint(words[4], out error);
                if (from == null || to == null)
                {
                    output.AppendLine("error: " + error);
                    return;
                }
                // A slot-to-slot drag is sent as raw touches through DragTouch, not as a UI drag
                // through EventSystem.Pointer.
                DragTouch(from.Value, to.Value);
                output.AppendLine("dragged slot " + words[2] + " to slot " + words[4]);
                return;
            }
            // NAME is every word between the verb and the final "slot N". Example: "drag Rod
            // Upgrade slot 4" gives the name "Rod Upgrade" and slot 4.
            if (words.Length >= 4 && words[words.Length - 2].Equals("slot", StringComparison.OrdinalIgnoreCase))
            {
                string name = string.Join(" ", words.Skip(1).Take(words.Length - 3));
                string error;
                Vector2? to = SlotPoint(words[words.Length - 1], out error);
                if (to == null)
                {
                    output.AppendLine("error: " + error);
                    return;
                }
                // The slot is checked before the item, so a bad slot is reported even when the
                // name is also wrong.
                GameObject item = FindOne(name, go => go.GetComponent<IBeginDragHandler>() != null, "draggable item", out error);
                if (item == null)
                {
                    output.AppendLine("error: " + error);
                    return;
                }
                // The item's transform position is used directly as the starting pointer point,
                // with no camera conversion, unlike the slot's point.
                Vector3 p = item.transform.position;
                var from = new Vector2(p.x, p.y);
                WaitForPointer();
                EventSystem.Pointer.BeginDrag(item, from);
                // Four Drag calls at a quarter, half, three quarters and the full way to the
                // target. Example: from (100, 0) to (500, 0) they pass 200, 300, 400 and 500, so
                // the last one equals the drop point.
                const int steps = 4;
                for (int i = 1; i <= steps; i++)
                {
                    EventSystem.Pointer.Drag(Vector2.Lerp(from, to.Value, i / (float)steps));
                }
                EventSystem.Pointer.EndDrag(to.Value);
                WaitForPointer();
                output.AppendLine("dragged " + PathOf(item) + " to slot " + words[words.Length - 1]);
                return;
            }
            output.AppendLine("error: drag NAME slot N | drag slot M slot N");
        }

        /// <summary>A finger pressed at from, moved in a few steps and lifted at to; one frame each.</summary>
        public static void DragTouch(Vector2 from, Vector2 to)
        {
            // Six frames in all: Began at from, four Moved steps, then Ended at to. Example: from
            // (0, 0) to (400, 200) the finger moves through (100, 50), (200, 100), (300, 150) and
            // (400, 200).
            WaitForPointer();
            Input.SetTouches(new Touch(from, TouchPhase.Began));
            Engine.Frame();
            const int steps = 4;
            for (int i = 1; i <= steps; i++)
            {
                Input.SetTouches(new Touch(Vector2.Lerp(from, to, i / (float)steps), TouchPhase.Moved));
                Engine.Frame();
            }
            Input.SetTouches(new Touch(to, TouchPhase.Ended));
            Engine.Frame();
        }

        /// <summary>Runs frames until the pointer actions queued so far have played.</summary>
        private static void WaitForPointer()
        {
            // Capped at 100 frames, so a pointer that stays Busy cannot stall a command. After the
            // cap the caller simply goes on.
            for (int i = 0; i < 100 && EventSystem.Pointer.Busy; i++)
            {
                Engine.Frame();
            }
        }

        private void PressKey(string name, StringBuilder output)
        {
            KeyCode key;
            // Enum.TryParse also accepts numbers and comma-separated lists, so IsDefined refuses
            // values that are not one named KeyCode. The name match ignores case.
            if (!Enum.TryParse(name, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
            {
                output.AppendLine("error: no key named " + name);
                return;
            }
            WaitForPointer();
            // The press and the release go into separate frames, so code that looks for the key
            // going down sees the press on one frame and the release on the next.
            Input.SetKeyDown(key);
            Engine.Frame();
            Input.SetKeyUp(key);
            Engine.Frame();
            output.AppendLine("pressed " + key);
        }

        /// <summary>
        /// The one active object that passes the filter and whose name is NAME, or whose path
        /// (parent/child/...) ends with NAME.
        /// </summary>
        private static GameObject FindOne(string name, Func<GameObject, bool> filter, string what, out string error)
        {
            // Exactly one match is needed. None gives "no active WHAT named NAME". Two or more
            // list each match's full path, so a longer path can be typed to pick one.
            error = null;
            var found = new List<GameObject>();
            foreach (GameObject go in Engine.AllObjects)
            {
                if (go.activeInHierarchy && filter(go) && NameMatches(go, name))
                {
                    found.Add(go);
                }
            }
            if (found.Count == 1)
            {
                return found[0];
            }
            if (found.Count == 0)
            {
                error = "no active " + what + " named " + name;
            }
            else
            {
                error = name + " is ambiguous: " + string.Join(", ", found.Select(PathOf));
            }
            return null;
        }

        private static bool NameMatches(GameObject go, string name)
        {
            // Both the raw name and the name without "(Clone)" match. A path is tried only when
            // the typed name contains a slash. Example: "Shop/Close" matches ".../Shop/Close" but
            // not ".../MyShop/Close".
            if (go.name == name || BaseName(go) == name)
            {
                return true;
            }
            if (name.IndexOf('/') < 0)
            {
                return false;
            }
            string path = PathOf(go);
            return path == name || path.EndsWith("/" + name, StringComparison.Ordinal);
        }

        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            // Walks from the object up to its root, then reverses the list, so the path starts at
            // the root. Raw names are used, so clones keep "(Clone)" in the path.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                names.Add(t.gameObject.name);
            }
            names.Reverse();
            return string.Join("/", names);
        }

        // ---------------------------------------------------------------- look

        /// <summary>What the screen shows: scene, view, HUD counters, active panels with their texts and buttons.</summary>
        public static string Look()
        {
            var sb = new StringBuilder();
            Scene scene = SceneManager.GetActiveScene();
            // Shows the active scene's build index and name, then the clock to two decimals.
            sb.Append("scene " + scene.buildIndex + " (" + scene.name + "), t = " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");

            CameraMovement cam = Object.FindObjectOfType<CameraMovement>();
            if (cam != null)
            {
                sb.Append(", view " + cam.currentView + (cam.isMoving ? " (moving)" : string.Empty));
            }
            InputManager input = Object.FindObjectOfType<InputManager>();
            // Only a locked state is reported. An unlocked or missing InputManager adds nothing.
            if (input != null && !input.AllowInput)
            {
                sb.Append(", input locked");
            }
            sb.AppendLine();

            string hud = HudLine();
            if (hud != null)
            {
                sb.AppendLine("HUD: " + hud);
            }
            string angler = AnglerLine(cam);
            if (angler != null)
            {
                sb.AppendLine(angler);
            }
            // The grid map appears only while the camera is in the Contraptions view.
            if (cam != null && cam.currentView == CameraMovement.View.Contraptions)
            {
                sb.Append(GridMap());
            }
            string tutorial = TutorialLine();
            if (tutorial != null)
            {
                sb.AppendLine(tutorial);
            }

            // A panel nested inside another is listed on its own. panelSet lets Owner give each
            // text, button and item to its nearest panel only, so nothing is printed under two
            // panels.
            List<GameObject> panels = Engine.AllObjects.Where(go => go.activeInHierarchy && IsPanel(go)).ToList();
            var panelSet = new HashSet<GameObject>(panels);
            foreach (GameObject panel in panels)
            {
                sb.AppendLine(PanelKind(panel) + " " + PathOf(panel));
                var texts = new List<string>();
                foreach (TMP_Text text in panel.GetComponentsInChildren<TMP_Text>(false))
                {
                    // Blank, disabled or inactive texts are skipped, and the Owner test keeps a
                    // nested panel's texts out of the outer panel's list.
                    if (text.enabled && text.gameObject.activeInHierarchy && !string.IsNullOrWhiteSpace(text.text) && Owner(text.gameObject, panelSet) == panel)
                    {
                        texts.Add("\"" + OneLine(text.text) + "\"");
                    }
                }
                var buttons = new List<string>();
                foreach (Button button in panel.GetComponentsInChildren<Button>(false))
                {
                    if (button.gameObject.activeInHierarchy && Owner(button.gameObject, panelSet) == panel)
                    {
                        buttons.Add(button.gameObject.name + ButtonState(button));
                    }
                }
                var items = new List<string>();
                foreach (Transform t in panel.GetComponentsInChildren<Transform>(false))
                {
                    GameObject go = t.gameObject;
                    if (go.activeInHierarchy && go.GetComponent<IBeginDragHandler>() != null && Owner(go, panelSet) == panel)
                    {
                        // A locked inventory item is drawn clear: on screen it is not there.
                        Image image = go.GetComponent<Image>();
                        // Only an alpha of exactly 0 marks an item as hidden. The item is still
                        // listed so it can be named in a drag.
                        items.Add(go.name + (image != null && image.color.a == 0f ? " (hidden)" : string.Empty));
                    }
                }
                if (texts.Count > 0)
                {
                    sb.AppendLine("  texts: " + string.Join(" | ", texts));
                }
                if (buttons.Count > 0)
                {
                    sb.AppendLine("  buttons: " + string.Join(", ", buttons));
                }
                if (items.Count > 0)
                {
                    sb.AppendLine("  items to drag: " + string.Join(", ", items));
                }
            }
            // Printed when no active object passes IsPanel.
            if (panels.Count == 0)
            {
                sb.AppendLine("no panel open");
            }

            // The buttons outside every panel (the HUD's and the view buttons).
            var loose = new List<string>();
            // Active buttons that have no listed panel above them.
            foreach (GameObject go in Engine.AllObjects)
            {
                Button button = go.GetComponent<Button>();
                if (button != null && go.activeInHierarchy && Owner(go, panelSet) == null)
                {
                    loose.Add(go.name + ButtonState(button));
                }
            }
            if (loose.Count > 0)
            {
                sb.AppendLine("buttons: " + string.Join(", ", loose));
            }

            // Meters and result texts outside every panel (the big fish's catching meter and catch).
            foreach (Slider slider in Engine.AllObjects.Where(go => go.activeInHierarchy && Owner(go, panelSet) == null)
                .Select(go => go.GetComponent<Slider>()).Where(s => s != null))
            {
                // Each slider is shown with at most one decimal. Example: value 7.5 on a 0 to 10
                // slider prints "7.5 of 0..10".
                sb.AppendLine("meter " + slider.gameObject.name + " " + slider.value.ToString("0.#", CultureInfo.InvariantCulture) +
                    " of " + slider.minValue.ToString("0.#", CultureInfo.InvariantCulture) + ".." + slider.maxValue.ToString("0.#", CultureInfo.InvariantCulture));
            }
            // Only objects outside every panel whose name starts with "Big" (ordinal, so case
            // matters) are checked for a visible text.
            foreach (GameObject go in Engine.AllObjects.Where(go => go.activeInHierarchy && go.name.StartsWith("Big", StringComparison.Ordinal) && Owner(go, panelSet) == null))
            {
                TMP_Text text = go.GetComponent<TMP_Text>();
                if (text != null && text.enabled && !string.IsNullOrWhiteSpace(text.text))
                {
                    sb.AppendLine("text " + go.name + " \"" + OneLine(text.text) + "\"");
                }
            }
            // The trailing line break is dropped, so Run adds the only one.
            return sb.ToString().TrimEnd('\n', '\r');
        }

        /// <summary>What stops a press: " (not interactable)", " (covered)" when another object lies over it.</summary>
        private static string ButtonState(Button button)
        {
            // Both notes can appear together. The cover test is the same CoverOf check that Click
            // uses.
            return (button.enabled && button.interactable ? string.Empty : " (not interactable)") +
                (EventSystem.Pointer.CoverOf(button.gameObject) == null ? string.Empty : " (covered)");
        }

        private static bool IsPanel(GameObject go)
        {
            // Suffixes are tested on the base name, so "ShopPanel(Clone)" counts. Objects with
            // IPanel, IPopup or TutorialPopup count whatever their name.
            string n = BaseName(go);
            if (n.EndsWith("Panel", StringComparison.Ordinal) || n.EndsWith("Popup", StringComparison.Ordinal) ||
                n.EndsWith("Window", StringComparison.Ordinal) || n.EndsWith("Bubble", StringComparison.Ordinal))
            {
                return true;
            }
            return go.GetComponent<IPanel>() != null || go.GetComponent<IPopup>() != null || go.GetComponent<TutorialPopup>() != null;
        }

        /// <summary>The object's name without the "(Clone)" that Instantiate adds.</summary>
        private static string BaseName(GameObject go)
        {
            string n = go.name;
            // The loop strips repeated suffixes from clones of clones, along with the spaces
            // between them. Example: "Fish(Clone) (Clone)" becomes "Fish".
            while (n.EndsWith("(Clone)", StringComparison.Ordinal))
            {
                n = n.Substring(0, n.Length - "(Clone)".Length).TrimEnd();
            }
            return n;
        }

        /// <summary>
        /// The lake as the Contraptions view shows it, one row a line, with the slot numbers that
        /// `tap slot N` takes; the tools on it; the selected tile in brackets.
        /// </summary>
        private static string GridMap()
        {
            GridManager grid = Object.FindObjectOfType<GridManager>();
            if (grid == null || grid.slots == null)
            {
                return string.Empty;
            }
            // Dimension 0 is the width (column x) and dimension 1 the height (row y), matching the
            // order in Slots().
            int width = grid.slots.GetLength(0);
            int height = grid.slots.GetLength(1);
            var sb = new StringBuilder();
            sb.AppendLine("lake " + grid.currentLake + " grid " + width + "x" + height +
                " (slot = row*" + width + " + col; R rock, L land, G golden, ~ shallow, = deep, T tool, [ ] selected):");
            var tools = new List<string>();
            GridSlot selected = grid.SelectedSlot;
            for (int y = 0; y < height; y++)
            {
                var row = new StringBuilder();
                for (int x = 0; x < width; x++)
                {
                    GridSlot slot = grid.slots[x, y];
                    // '?' marks a null cell, and '.' marks a slot type that has no letter here.
                    char c = '?';
                    if (slot != null)
                    {
                        switch (slot.type)
                        {
                            case GridManager.SlotType.Rock: c = 'R'; break;
                            case GridManager.SlotType.Land: c = 'L'; break;
                            case GridManager.SlotType.GoldenLand: c = 'G'; break;
                            case GridManager.SlotType.ShallowWater: c = '~'; break;
                            case GridManager.SlotType.DeepWater: c = '='; break;
                            default: c = '.'; break;
                        }
                        // A tool replaces the terrain letter. Each tool is listed with the same
                        // slot number that tap slot takes.
                        if (slot.hasContraption && slot.tool != null)
                        {
                            c = 'T';
                            tools.Add("slot " + (y * width + x) + " " + slot.tool.toolType + " level " + slot.tool.CurrentLevel);
                        }
                    }
                    bool isSelected = selected != null && slot == selected;
                    // Every cell takes three characters, with brackets around the selected one and
                    // spaces around the others, so the columns line up.
                    row.Append(isSelected ? "[" + c + "]" : " " + c + " ");
                }
                // Each row is labelled with its first slot number, padded to three characters.
                // Example: in a 6-wide grid, row 2 is labelled " 12".
                sb.AppendLine("  " + (y * width).ToString(CultureInfo.InvariantCulture).PadLeft(3) + ": " + row.ToString().TrimEnd());
            }
            if (tools.Count > 0)
            {
                sb.AppendLine("tools: " + string.Join(", ", tools));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The angler and what plays around him: his state (Z particles while asleep), the last
        /// animation of him and of the bobber, the floating "+N" texts shown, music and ambiance.
        /// </summary>
        private static string AnglerLine(CameraMovement cam)
        {
            Player player = Object.FindObjectOfType<Player>();
            // If there is no PlayerStateManager under the Player, the whole line is skipped, music
            // and floating texts included.
            PlayerStateManager states = player == null ? null : player.GetComponentInChildren<PlayerStateManager>();
            if (states == null)
            {
                return null;
            }
            var parts = new List<string>();
            // Z is shown while the particle object is active in the hierarchy.
            bool z = player._zParticles != null && player._zParticles.gameObject.activeInHierarchy;
            Animator animator = player.GetComponent<Animator>();
            // The animation part is added only when the Animator reports a current state.
            parts.Add("angler " + states.CurrentState + (z ? " (Z)" : string.Empty) +
                (animator != null && animator.CurrentState != null ? ", animation " + animator.CurrentState : string.Empty));
            Bobber bobber = player.GetComponentInChildren<Bobber>();
            Animator bobberAnimator = bobber == null ? null : bobber.GetComponent<Animator>();
            if (bobberAnimator != null && bobberAnimator.CurrentState != null)
            {
                parts.Add("bobber " + bobberAnimator.CurrentState);
            }
            // Collects each active FloatingText object that also carries a non-blank TMP_Text,
            // quoted and flattened to one line.
            List<string> floating = Engine.AllObjects.Where(go => go.activeInHierarchy && go.GetComponent<FloatingText>() != null)
                .Select(go => go.GetComponent<TMP_Text>()).Where(t => t != null && !string.IsNullOrWhiteSpace(t.text))
                .Select(t => "\"" + OneLine(t.text) + "\"").ToList();
            if (floating.Count > 0)
            {
                parts.Add("floating " + string.Join(" ", floating));
            }
            if (cam != null)
            {
                // Both sources hang off the camera. Each is shown only while it is playing and has
                // a clip, with the volume to at most two decimals.
                foreach (var source in new[] { new { name = "music", audio = cam.musicSource }, new { name = "ambiance", audio = cam.ambianceSource } })
                {
                    if (source.audio != null && source.audio.isPlaying && source.audio.clip != null)
                    {
                        parts.Add(source.name + " " + source.audio.clip.name + " (volume " + source.audio.volume.ToString("0.##", CultureInfo.InvariantCulture) + ")");
                    }
                }
            }
            return string.Join("; ", parts);
        }

        /// <summary>The tutorial step while one runs, and the finger with its helper text when shown.</summary>
        private static string TutorialLine()
        {
            var global = Object.FindObjectOfType<ClickerFishing.Systems.Global>();
            // A tutorial line needs Global, its game data and a TutorialManager in the scene.
            // Without any of them there is no line.
            if (global == null || global.CurrentGameData == null || Object.FindObjectOfType<ClickerFishing.Tutorial.TutorialManager>() == null)
            {
                return null;
            }
            var state = global.CurrentGameData.tutorialState;
            // The Finished state prints nothing, so the line appears only while a tutorial step is
            // pending.
            if (state == ClickerFishing.Tutorial.TutorialManager.TutorialStateType.Finished)
            {
                return null;
            }
            string line = "tutorial: " + state;
            var finger = Object.FindObjectOfType<ClickerFishing.Tutorial.FingerSpriteMover>();
            if (finger != null)
            {
                Vector3 p = finger.transform.position;
                // World coordinates, to at most two decimals, as the finger object is positioned
                // in the world and not on the screen.
                line += ", finger at world (" + p.x.ToString("0.##", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0.##", CultureInfo.InvariantCulture) + ")";
                TMP_Text helper = finger.helperText;
                if (helper != null && helper.gameObject.activeInHierarchy && helper.enabled && !string.IsNullOrWhiteSpace(helper.text))
                {
                    line += ", helper text \"" + OneLine(helper.text) + "\"";
                }
            }
            return line;
        }

        private static string PanelKind(GameObject go)
        {
            string n = BaseName(go);
            // An IPopup component wins over the name, so an object named "XWindow" that has IPopup
            // prints as a popup. Anything else that passed IsPanel falls through to "panel".
            if (go.GetComponent<IPopup>() != null || n.EndsWith("Popup", StringComparison.Ordinal))
            {
                return "popup";
            }
            if (n.EndsWith("Window", StringComparison.Ordinal))
            {
                return "window";
            }
            if (n.EndsWith("Bubble", StringComparison.Ordinal) || go.GetComponent<TutorialPopup>() != null)
            {
                return "bubble";
            }
            return "panel";
        }

        /// <summary>The nearest listed panel at or above the object.</summary>
        private static GameObject Owner(GameObject go, HashSet<GameObject> panels)
        {
            // Starts at the object itself, so a panel owns itself. Null means the object is
            // outside every listed panel, which Look uses for the loose buttons, meters and texts.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (panels.Contains(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// The HUD's counters: every text field of HUD and UIManager (found by reflection), by field
        /// name, when the text is shown.
        /// </summary>
        private static string HudLine()
        {
            var owners = new List<Component>();
            HUD hud = Object.FindObjectOfType<HUD>();
            if (hud != null)
            {
                owners.Add(hud);
            }
            UIManager ui = Object.FindObjectOfType<UIManager>();
            if (ui != null)
            {
                owners.Add(ui);
            }
            if (owners.Count == 0)
            {
                return null;
            }
            var seen = new HashSet<TMP_Text>();
            var parts = new List<string>();
            foreach (Component owner in owners)
            {
                // Takes every instance field, public or private, whose type is TMP_Text or derives
                // from it, in the order reflection returns them.
                foreach (FieldInfo field in owner.GetType().GetFields(AnyInstance))
                {
                    if (!typeof(TMP_Text).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    var text = field.GetValue(owner) as TMP_Text;
                    // seen skips a text already printed under another field or owner, so a text
                    // shared by HUD and UIManager appears once, under the first name found. Hidden
                    // or disabled texts are left out.
                    if (text == null || !seen.Add(text) || !text.gameObject.activeInHierarchy || !text.enabled)
                    {
                        continue;
                    }
                    parts.Add(field.Name + "=" + OneLine(text.text));
                }
            }
            // When HUD or UIManager exists but shows no text, this is an empty string, not null,
            // so Look still prints "HUD: ".
            return string.Join("  ", parts);
        }

        // ---------------------------------------------------------------- log

        private void AppendNewLog(StringBuilder output)
        {
            // Equal lines in a row fold into one with a count. A run is printed when a different
            // line arrives, and once more at the end. Example: a, a, a, b prints "log: a (x3)" and
            // then "log: b". A run split across two calls prints once per call.
            string last = null;
            int repeats = 0;
            for (; _shown < _log.Count; _shown++)
            {
                string line = _log[_shown];
                if (line == last)
                {
                    repeats++;
                    continue;
                }
                Flush(output, last, repeats);
                last = line;
                repeats = 1;
            }
            Flush(output, last, repeats);
        }

        private static void Flush(StringBuilder output, string line, int repeats)
        {
            // null means no line has been seen yet, which is the state before the first line of a
            // call.
            if (line == null)
            {
                return;
            }
            output.AppendLine("log: " + line + (repeats > 1 ? " (x" + repeats + ")" : string.Empty));
        }

        // ---------------------------------------------------------------- restart

        /// <summary>
        /// The game's own statics, back to what a fresh process has. The singletons (Global,
        /// Globals, UIManager) point at destroyed objects after Engine.Reset, which compare equal
        /// to null, so they re-create themselves; these do not.
        /// </summary>
        private static void ResetGameStatics()
        {
            Type shop = typeof(ClickerFishing.Shop.Shop);
            // Touch the class first so its static constructor (store subscription, ShopConfig) has run.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(shop.TypeHandle);
            // SetStatic skips names that have no static field, so none of these writes throws for
            // a missing name.
            SetStatic(shop, "isShopOpen", false);
            SetStatic(shop, "timeSkipActive", false);
            SetStatic(shop, "_goldFishInBowl", 20);
            SetStatic(shop, "_goldFishBowlMultiplier", 1.1f);
            SetStatic(shop, "pendingPurchase", null);
            SetStatic(shop, "bundlePurchaseCallback", null);
            // Replaces the config stored before the reset with a fresh load from Resources.
            SetStatic(shop, "shopConfig", Resources.Load("ShopConfig"));

            // Language loads its settings, table and the saved choice again on first use.
            Type language = typeof(Language);
            SetStatic(language, "_settings", null);
            SetStatic(language, "_strings", null);
            SetStatic(language, "_currentLanguage", default(LanguageCode));
        }

        private static void SetStatic(Type type, string name, object value)
        {
            // Looks up a public or private static field by its exact name. If there is none,
            // nothing changes.
            FieldInfo field = type.GetField(name, AnyStatic);
            if (field != null)
            {
                field.SetValue(null, value);
            }
        }

        // ---------------------------------------------------------------- helpers

        private static bool TryFloat(string s, out float value)
        {
            // Invariant culture, so the dot is always the decimal mark.
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static string Format(Vector2 p)
        {
            // Rounded to whole pixels for display only. The tap itself used the unrounded point.
            return "(" + p.x.ToString("0", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0", CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>
        /// Captures the name attribute's value inside a sprite tag, with either quote or none.
        /// Example: &lt;sprite name="coin"&gt; becomes [coin].
        /// </summary>
        private static readonly Regex SpriteTag = new Regex("<sprite[^>]*name=[\"']?([^\"'>]*)[\"']?[^>]*>");
        /// <summary>
        /// Matches any remaining tag, closing tags included. It runs after SpriteTag, so sprite
        /// names survive as brackets.
        /// </summary>
        private static readonly Regex AnyTag = new Regex("<[^>]*>");

        /// <summary>The text as it reads on screen: rich-text tags dropped, sprites as [name], one line.</summary>
        private static string OneLine(string text)
        {
            text = SpriteTag.Replace(text, "[$1]");
            text = AnyTag.Replace(text, string.Empty);
            // CR is dropped and each LF becomes " / ". Example: "Caught!" CR LF "+5" reads
            // "Caught! / +5".
            return text.Replace("\r", string.Empty).Replace("\n", " / ").Trim();
        }
    }
}
