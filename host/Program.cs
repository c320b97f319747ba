// The host: plays the Unity player's part and no more. It creates the first scene's GameRoot object (OpenTest on, so F1
// opens the game's console), steps frames at a fixed delta time, and turns standard-input lines into input (README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Torvibex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Each step advances the game by one thirtieth of a second, so 30 steps make one simulated second,
// and every duration below is counted in these steps.
const float Dt = 1f / 30f;

void Frames(float seconds)
{
    // Rounds the duration to a whole number of steps and always runs at least one: 0.2 s gives 6
    // steps, while 0 or a negative value still gives 1. It stops early once the game asks to quit.
    for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / Dt)); i < n && !Engine.QuitRequested; i++)
        Engine.Step(Dt);
}

// "path#2": the second of the objects at that path (same-named siblings in order)
GameObject Find(string path)
{
    // The number after the last '#' is read only when that '#' is not the first character and the
    // rest parses as an integer. Otherwise nth stays 1 and the whole text, '#' included, is
    // matched as a name.
    int nth = path.LastIndexOf('#') is int at && at > 0 && int.TryParse(path[(at + 1)..], out var n) ? n : 1;
    // Strips the suffix only when it was taken as an index, so 'Panel#2' searches for 'Panel' but
    // 'A#x' keeps its '#'.
    if (nth > 1 || path.EndsWith("#1")) path = path[..path.LastIndexOf('#')];
    // Among active objects whose path matches, shorter full-path strings come first and ties go by
    // sibling index; the index then counts along that order.
    var found = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(o => o.activeInHierarchy && Matches(PathOf(o), path))
        .OrderBy(o => PathOf(o).Length).ThenBy(o => o.transform.GetSiblingIndex()).Skip(nth - 1).FirstOrDefault();
    if (found == null) Console.WriteLine($"[host] nothing active at '{path}'");
    return found;
}

float Seconds(string text)
{
    // Parsed with the invariant culture, so '0.5' reads the same under any machine locale. Bad
    // text prints a note and yields 0, which Frames still turns into one step.
    if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var s)) return s;
    Console.WriteLine($"[host] '{text}' is not a number of seconds");
    return 0;
}

// "A/B/C" names the object C under B under A, at any depth between them (e.g. UISettingPanel/Option_Save)
bool Matches(string full, string path)
{
    // The full path starts with '/', so its first piece is empty and never equals a wanted name.
    // Leading or doubled slashes in the wanted path are dropped.
    var have = full.Split('/');
    var want = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
    int i = want.Length - 1;
    // The last wanted name must equal the object's own name, and an empty path matches nothing.
    if (i < 0 || have[^1] != want[i]) return false;
    // Walks ancestors upward and consumes each wanted name when it is met, so levels may be
    // skipped but order matters. For '/Canvas/UISettingPanel/Content/Option_Save' and
    // 'UISettingPanel/Option_Save', Content is passed over and UISettingPanel consumes the
    // remaining name, giving a match.
    for (int j = have.Length - 2; j >= 0 && i > 0; j--) if (have[j] == want[i - 1]) i--;
    return i == 0;
}

string PathOf(GameObject o) => o.transform.parent == null ? "/" + o.name : PathOf(o.transform.parent.gameObject) + "/" + o.name;

void Show(GameObject o, int depth, StringBuilder sb)
{
    sb.Append(new string(' ', depth * 2)).Append(o.name);
    foreach (var c in o.GetComponents<Component>()) // what a screen would show; GetComponent<T> would add blank parts to a view
        switch (c)
        {
            case Text t when !string.IsNullOrEmpty(t.text): sb.Append(" \"").Append(t.text).Append('"'); break;
            case Slider s: sb.Append(" value=").Append(s.value.ToString(CultureInfo.InvariantCulture)); break;
            case Toggle g: sb.Append(g.isOn ? " [x]" : " [ ]"); break;
            case InputField f: sb.Append(" input=\"").Append(f.text).Append('"'); break;
            // Shows the selected option's text, and only when the dropdown has options.
            case Dropdown d when d.options.Count > 0: sb.Append(" [").Append(d.options[d.value].text).Append(" v]"); break;
            case Button b when !b.interactable: sb.Append(" (disabled)"); break;
            // Only a partly transparent group is marked: 0.5 prints as 'alpha=0.5' and 0.333 as
            // 'alpha=0.33'.
            case CanvasGroup g when g.alpha < 1: sb.Append(" alpha=").Append(g.alpha.ToString("0.##", CultureInfo.InvariantCulture)); break;
        }
    sb.AppendLine();
    // Only children that are active themselves are listed, and their inactive children are skipped
    // the same way.
    foreach (Transform child in o.transform)
        if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1, sb);
}

// A component's serialized field of that name (public or [SerializeField]), as a scene file names it
FieldInfo Field(Type t, string name)
{
    // Using DeclaredOnly on each level of the type chain finds private [SerializeField] fields
    // declared in base classes, which a lookup on the derived type alone does not return.
    for (; t != null; t = t.BaseType)
        if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return f;
    return null;
}

// The prefab as a scene file holds it: made by name, its field values set before it wakes, a step in front of the player
void Place(string[] words)
{
    if (Player.Instance == null) { Console.WriteLine("[host] no player to place in front of"); return; }
    // The prefab is created under this inactive holder, so it stays inactive in the hierarchy and
    // does not wake until the field values below are set.
    var asleep = new GameObject("place");
    asleep.SetActive(false);
    var placed = Object.Instantiate(PrefabFactory.Get(words[0]), asleep.transform);
    // Replaces the '(Clone)' name that Instantiate gives, so later paths can use the prefab name.
    placed.name = words[0];
    // Each further word is name=value. The argument is split at spaces, so a value, JSON included,
    // cannot contain a space.
    foreach (var pair in words.Skip(1).Select(w => w.Split('=', 2)))
    {
        int set = 0;
        // Every component in the copy, inactive ones included, that has a serialized field of that
        // name receives the value, so one word can set several components.
        foreach (var c in placed.GetComponentsInChildren<Component>(true))
            if (pair.Length == 2 && Field(c.GetType(), pair[0]) is FieldInfo f)
                try { f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, pair[1], true) : typeof(IConvertible).IsAssignableFrom(f.FieldType)
                        ? Convert.ChangeType(pair[1], f.FieldType, CultureInfo.InvariantCulture) : JsonConvert.DeserializeObject(pair[1], f.FieldType)); set++; } // lists, objects: JSON
                catch (Exception e) when (e is FormatException or InvalidCastException or ArgumentException or OverflowException or JsonException) { }
        // Printed when no component accepted the word, including a word that has no '='.
        if (set == 0) Console.WriteLine($"[host] no field takes '{string.Join("=", pair)}'");
    }
    // The offset is 1.5 units along the interaction focus's right axis from the player.
    var front = Player.Instance.PlayerInteract.InteractFocus.rotation * Vector3.right;
    placed.transform.position = Player.Instance.transform.position + front * 1.5f;
    // Leaving the inactive holder keeps the world position and activates the object, which wakes
    // it with its fields already set.
    placed.transform.SetParent(null);
    Object.Destroy(asleep);
}

var root = new GameObject("GameRoot");
Object.Instantiate(PrefabFactory.Get("Pointer"), root.transform).name = "Pointer";
// The one simulated second that follows lets start-up run before any input line is read.
root.AddComponent<GameRoot>().OpenTest = true;
Frames(1f);

string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    // Blank lines and lines starting with '#' are skipped without being echoed.
    if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
    string arg = parts.Length > 1 ? parts[1].Trim() : "";
    Console.WriteLine($"> {line.Trim()}");
    switch (parts[0])
    {
        case "click":
        case "rclick":
            int button = parts[0] == "click" ? 0 : 1;
            if (arg == "") { HostInput.SetMouseButton(button, true); Frames(Dt); HostInput.SetMouseButton(button, false); } // on the world
            else if (Find(arg) is GameObject target) HostPointer.Click(target, button);
            // Each input command is followed by 0.2 s, or six steps, so the game can react before
            // the next line.
            Frames(0.2f);
            break;
        case "drag":
            var ends = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (ends.Length == 2 && Find(ends[0]) is GameObject from && Find(ends[1]) is GameObject to) HostPointer.Drag(from, to);
            Frames(0.2f);
            break;
        case "key":
            var k = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (k.Length == 0) { Console.WriteLine("[host] key needs a key name"); break; }
            HostInput.SetKey(k[0], true);
            // The key stays down for the given seconds, or for one step when none is given.
            Frames(k.Length > 1 ? Seconds(k[1]) : Dt);
            HostInput.SetKey(k[0], false);
            Frames(0.2f);
            break;
        case "place":
            if (arg == "") Console.WriteLine("[host] place needs a prefab name");
            else Place(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            Frames(0.2f);
            break;
        case "hold":
        case "release":
            // Unlike key, the state stays set until a matching release line. One step lets the
            // game see the change.
            HostInput.SetKey(arg, parts[0] == "hold");
            Frames(Dt);
            break;
        case "hover":
            if (Find(arg) is GameObject hovered) HostPointer.Enter(hovered);
            Frames(0.2f);
            break;
        case "type":
            if (!HostPointer.Type(arg)) Console.WriteLine("[host] no input field to type into");
            Frames(0.2f);
            break;
        case "wait":
            Frames(Seconds(arg));
            break;
        case "show":
            if (Find(arg) is GameObject shown) { var sb = new StringBuilder(); Show(shown, 0, sb); Console.Write(sb); }
            break;
        case "quit":
            Engine.Quit();
            break;
        default:
            Console.WriteLine($"[host] unknown command '{parts[0]}'");
            break;
    }
}
// Reached when standard input ends without a quit command.
if (!Engine.QuitRequested) Engine.Quit();
