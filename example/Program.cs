// The host's part: starts the scene, runs the frame loop and takes the user's commands from stdin,
// one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the scene from text: Main calls Start once, then hands each stdin line to Execute until a
/// trimmed "quit", the end of input or Engine.QuitRequested.
/// </summary>
public static class Host
{
    /// <summary>Game time run after each command other than wait, so that its effect shows.</summary>
    public const float CommandWait = 0.5f;

    public static void Main(string[] args)
    {
        // With no argument, the prefs folder is "data", relative to the current directory.
        Start(args.Length > 0 ? args[0] : "data");
        string line;
        // QuitRequested is checked before ReadLine, so no further line is consumed once the app
        // has asked to quit.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            Execute(line);
        }
    }

    /// <summary>A new scene whose player prefs live in dataPath; runs until the app has started.</summary>
    public static void Start(string dataPath)
    {
        Engine.Reset();
        // GetFullPath turns a relative folder such as "data" into an absolute one; it is set
        // before Build and Load so that anything reading prefs while loading sees this folder.
        Application.persistentDataPath = Path.GetFullPath(dataPath);
        Scene.Build();
        Engine.Load();
        // Seconds of game time, the same unit that wait and CommandWait use.
        Engine.Run(2);
    }

    public static void Execute(string line)
    {
        // Empty entries are dropped, so "tap   Play   Button" gives rest = "Play Button" with
        // single spaces; only spaces separate words, not tabs.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "show":
                Console.Write(Show());
                break;
            case "tap":
                Tap(rest);
                break;
            case "swipe":
                EasyTouch.SwipeDirection direction;
                // Direction names match without regard to case, so "LEFT" works.
                if (words.Length < 2 || !Enum.TryParse(words[1], true, out direction)) { Console.WriteLine("swipe left|right|up|down [LENGTH]"); return; }
                // The length defaults to 300 and is parsed with the invariant culture, so "12.5"
                // works everywhere; a malformed number throws.
                EasyTouch.Swipe(direction, words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 300);
                break;
            case "touch":
                var book = UnityEngine.Object.FindObjectOfType(typeof(BookManager)) as BookManager;
                if (book == null || words.Length < 3) { Console.WriteLine("No book to touch"); break; }
                // The event carries only the screen position given as X and Y.
                book.OnPointerDown(new PointerEventData { position = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)) });
                break;
            case "type":
                // Without a name, the lookup matches an object whose name is the empty string.
                var field = Find<InputField>(go => go.name == (words.Length > 1 ? words[1] : ""));
                if (field == null) { Console.WriteLine("No input field " + (words.Length > 1 ? words[1] : "")); break; }
                // The text is every word after the name, joined by single spaces; it is empty when
                // no words follow.
                field.text = string.Join(" ", words.Skip(2));
                break;
            case "key":
                if (rest != "escape") { Console.WriteLine("key escape"); return; }
                Engine.Press(KeyCode.Escape);
                break;
            case "focus":
                // Sends a lost focus and then a regained focus, as if the app had been left and
                // resumed.
                Engine.Broadcast("OnApplicationFocus", false);
                Engine.Broadcast("OnApplicationFocus", true);
                break;
            case "wait":
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                // Returns so that wait runs only its own time, without the extra CommandWait.
                return;
            default:
                Console.WriteLine("Commands: show, tap NAME, swipe left|right|up|down [LENGTH], touch X Y, type NAME TEXT, key escape, focus, wait SECONDS, quit");
                return;
        }
        // Reached by every case that breaks, including show and the lookups that fail in touch and
        // type; the usage messages for swipe and key return before this.
        Engine.Run(CommandWait);
    }

    /// <summary>Presses the active button of that name, or else the one whose label reads so.</summary>
    static void Tap(string name)
    {
        // The search by name covers every root before the search by label starts, so an exact
        // object name wins over an earlier button that only shows that text.
        var button = Find<Button>(go => go.name == name) ?? Find<Button>(go => Label(go.transform) == name);
        if (button == null) { Console.WriteLine("No button " + name); return; }
        // One event object goes to the down handler, then the up handler, then onClick; either
        // handler may be absent.
        var pointer = new PointerEventData();
        var down = button.GetComponent<IPointerDownHandler>();
        if (down != null) down.OnPointerDown(pointer);
        var up = button.GetComponent<IPointerUpHandler>();
        if (up != null) up.OnPointerUp(pointer);
        button.onClick.Invoke();
    }

    /// <summary>
    /// Depth first, in child order: it returns the first Text on an active child, and it searches
    /// an inactive child's subtree too. The button's own Text is not looked at, and null means no
    /// label.
    /// </summary>
    static string Label(Transform t)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            var text = t.GetChild(i).GetComponent<Text>();
            if (text != null && t.GetChild(i).gameObject.activeSelf) return text.text;
            string inner = Label(t.GetChild(i));
            if (inner != null) return inner;
        }
        return null;
    }

    /// <summary>The first visible active object (no CanvasGroup at alpha 0 above it) that matches and has a T.</summary>
    static T Find<T>(Func<GameObject, bool> match) where T : class
    {
        foreach (var root in Engine.SceneRoots)
        {
            var found = Find<T>(root, match);
            if (found != null) return found;
        }
        return null;
    }

    static T Find<T>(GameObject go, Func<GameObject, bool> match) where T : class
    {
        var group = go.GetComponent<CanvasGroup>();
        // An inactive object or a CanvasGroup at exactly alpha 0 cuts off its whole subtree; alpha
        // 0.01 still counts as visible.
        if (!go.activeInHierarchy || (group != null && group.alpha == 0)) return null;
        // A name match without a T does not stop the search; its children are still searched.
        if (match(go) && go.GetComponent<T>() != null) return go.GetComponent<T>();
        for (int i = 0; i < go.transform.childCount; i++)
        {
            var found = Find<T>(go.transform.GetChild(i).gameObject, match);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>The active objects as a tree, with what each shows.</summary>
    public static string Show()
    {
        var output = new StringBuilder();
        foreach (var root in Engine.SceneRoots) Show(root, 0, output);
        return output.ToString();
    }

    static void Show(GameObject go, int depth, StringBuilder output)
    {
        // Inactive objects are left out together with all their children.
        if (!go.activeInHierarchy) return;
        output.Append(new string(' ', depth * 2)).Append(go.name);
        var text = go.GetComponent<Text>();
        // Removing carriage returns and writing newlines as a literal \n keeps each object on one
        // output line.
        if (text != null) output.Append(" \"").Append(text.text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
        if (go.GetComponent<Button>() != null) output.Append(" [button]");
        var image = go.GetComponent<Image>();
        // "0.##" keeps at most two decimals: 0.333 prints as 0.33 and 1 prints as 1.
        if (image != null) output.Append(" image=").Append(image.sprite == null ? "none" : image.sprite.name).Append(" fill=").Append(image.fillAmount.ToString("0.##"));
        var input = go.GetComponent<InputField>();
        if (input != null) output.Append(" input=\"").Append(input.text).Append('"');
        var group = go.GetComponent<CanvasGroup>();
        if (group != null) output.Append(" alpha=").Append(group.alpha.ToString("0.##"));
        var animator = go.GetComponent<Animator>();
        // Written only when the animator has at least one bool, as key=value pairs joined by
        // commas.
        if (animator != null && animator.bools.Count > 0) output.Append(" animator:").Append(string.Join(",", animator.bools.Select(b => b.Key + "=" + b.Value)));
        output.AppendLine();
        for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1, output);
    }
}
