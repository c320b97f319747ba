// The host: plays the Unity player's part and no more. It creates the first scene's GameRoot object (OpenTest on, so F1
// opens the game's console), steps frames at a fixed delta time, and turns standard-input lines into input (README).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Torvibex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

const float Dt = 1f / 30f;

void Frames(float seconds)
{
    for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / Dt)); i < n && !Engine.QuitRequested; i++)
        Engine.Step(Dt);
}

GameObject Find(string path)
{
    var found = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(o => o.activeInHierarchy && PathOf(o).EndsWith(path))
        .OrderBy(o => PathOf(o).Length).FirstOrDefault();
    if (found == null) Console.WriteLine($"[host] nothing active at '{path}'");
    return found;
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
            case Button b when !b.interactable: sb.Append(" (disabled)"); break;
        }
    sb.AppendLine();
    foreach (Transform child in o.transform)
        if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1, sb);
}

var root = new GameObject("GameRoot");
Object.Instantiate(PrefabFactory.Get("Pointer"), root.transform).name = "Pointer";
root.AddComponent<GameRoot>().OpenTest = true;
Frames(1f);

string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
    string arg = parts.Length > 1 ? parts[1].Trim() : "";
    Console.WriteLine($"> {line.Trim()}");
    switch (parts[0])
    {
        case "click":
        case "rclick":
            if (Find(arg) is GameObject target) HostPointer.Click(target, parts[0] == "click" ? 0 : 1);
            Frames(0.2f);
            break;
        case "drag":
            var ends = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (ends.Length == 2 && Find(ends[0]) is GameObject from && Find(ends[1]) is GameObject to) HostPointer.Drag(from, to);
            Frames(0.2f);
            break;
        case "key":
            var k = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            HostInput.SetKey(k[0], true);
            Frames(k.Length > 1 ? float.Parse(k[1], CultureInfo.InvariantCulture) : Dt);
            HostInput.SetKey(k[0], false);
            Frames(0.2f);
            break;
        case "type":
            var selected = EventSystem.current?.currentSelectedGameObject;
            var field = Object.FindObjectsOfType<InputField>().Where(f => f.gameObject.activeInHierarchy)
                .OrderBy(f => f.gameObject == selected ? 0 : 1).FirstOrDefault();
            if (field == null) Console.WriteLine("[host] no input field to type into");
            else { field.text = arg; field.onSubmit?.Invoke(arg); field.onEndEdit?.Invoke(arg); }
            Frames(0.2f);
            break;
        case "wait":
            Frames(float.Parse(arg, CultureInfo.InvariantCulture));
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
if (!Engine.QuitRequested) Engine.Quit();
