// The Unity host's player loop: starts the Discord client stand-in, loads scene 0, then runs frames of 0.02 s
// at the real pace, driven by commands typed on standard input (see README.md).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each stdin command changes input or game state, and some then advance frames, so the next
/// command sees the results.
/// </summary>
public static class Program
{
    private static readonly Stopwatch Clock = Stopwatch.StartNew();
    /// <summary>
    /// Target instant of the next frame; it is kept across Frames calls, so pacing carries over
    /// from one command to the next.
    /// </summary>
    private static TimeSpan _nextFrame;

    public static void Main()
    {
        // Start gives null when another client already listens; with null, the using declaration
        // skips Dispose.
        using var discord = DiscordClient.Start();
        Scenes.Register();
        SceneManager.LoadScene(0);
        Frames(2);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                // Reflection wraps exceptions from invoked methods in TargetInvocationException,
                // so the inner one carries the game's own message; the loop keeps reading
                // afterwards.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }

    private static void Frames(int count)
    {
        for (var i = 0; i < count && !Application.quitRequested; i++)
        {
            PlayerLoop.Run();
            // The deadline counts from the later of the last deadline and now, so a slow frame
            // causes no burst of catch-up frames: with a 0.02 s step and a 1.00 s deadline, ending
            // at 1.01 gives 1.02, while ending at 1.05 gives 1.07.
            _nextFrame = TimeSpan.FromTicks(Math.Max(_nextFrame.Ticks, Clock.Elapsed.Ticks)) + TimeSpan.FromSeconds(Time.deltaTime);
            var wait = _nextFrame - Clock.Elapsed;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
        }
    }

    private static void Execute(string line)
    {
        // For "type nameInput ace pilot", first is "nameInput" and afterFirst is "ace pilot";
        // lastSpace splits "axis Mouse X 0.5" into the name "Mouse X" and the value 0.5.
        string command = line.Split(' ')[0], rest = line.Substring(command.Length).Trim();
        string first = rest.Split(' ')[0], afterFirst = rest.Substring(first.Length).Trim();
        int lastSpace = rest.LastIndexOf(' ');
        switch (command)
        {
            case "wait":
                Frames(int.Parse(rest));
                break;
            // The button is down for exactly one frame and up for the next, so scripts see both
            // its press and its release.
            case "press":
                Input.SetButton(rest, true);
                Frames(1);
                Input.SetButton(rest, false);
                Frames(1);
                break;
            case "hold":
            case "release":
                Input.SetButton(rest, command == "hold");
                Frames(1);
                break;
            case "axis":
                // Runs no frame. With no space in rest, lastSpace is -1 and Substring throws,
                // which Main reports as an error.
                Input.SetAxis(rest.Substring(0, lastSpace), float.Parse(rest.Substring(lastSpace + 1), CultureInfo.InvariantCulture));
                break;
            case "type":
                var field = GameObject.Find(first)?.GetComponent<InputField>();
                if (field) field.text = afterFirst;
                else Console.WriteLine("no input field: " + first);
                break;
            case "call":
                Call(first, afterFirst);
                break;
            case "show":
                Show(rest);
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    // call TYPE.METHOD [ARG] or TYPE#N.METHOD [ARG]: what a UI control does.
    private static void Call(string target, string arg)
    {
        // For "UpgradeUIElement#2.METHOD", hash is 16 and dot is 18, giving type UpgradeUIElement
        // and index 2; without '#' the index is 1, and without '.' the type name is empty and
        // matches nothing.
        int dot = target.LastIndexOf('.'), hash = target.IndexOf('#');
        string typeName = target.Substring(0, hash >= 0 ? hash : Math.Max(dot, 0));
        int index = hash >= 0 ? int.Parse(target.Substring(hash + 1, dot - hash - 1)) : 1;
        var type = typeof(Player).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
        // The 1-based index counts in the order that FindObjectsOfType returns the objects.
        var targets = type == null ? new Object[0] : Object.FindObjectsOfType(type);
        var method = type?.GetMethod(target.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public);
        if (targets.Length < index || method == null)
        {
            Console.WriteLine("no active " + target);
            return;
        }
        var parameters = method.GetParameters();
        // Only the first parameter gets a value: the text converted with the invariant culture,
        // e.g. "3" to int.
        method.Invoke(targets[index - 1], parameters.Length == 0 ? null
            : new[] { Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture) });
        Frames(1);
    }

    private static void Show(string name)
    {
        if (name.Length > 0)
        {
            var root = GameObject.Find(name);
            if (root) Print(root.transform, 0);
            else Console.WriteLine("no active object: " + name);
            return;
        }
        foreach (var component in Object.FindObjectsOfType<Component>())
        {
            // A dropdown lists its options with the selected one bracketed, e.g. "Low, [High]" for
            // value 1; components of other types print nothing.
            string shown = component switch
            {
                Text text => text.text,
                TMP_Text text => text.text,
                InputField input => input.text,
                Scrollbar bar => bar.size.ToString("0.00", CultureInfo.InvariantCulture),
                Slider slider => slider.value.ToString(CultureInfo.InvariantCulture),
                Toggle toggle => toggle.isOn.ToString(),
                Dropdown dropdown => string.Join(", ", dropdown.options.Select((o, i) => i == dropdown.value ? "[" + o.text + "]" : o.text)),
                _ => null
            };
            if (shown != null) Console.WriteLine(component.name + ": " + shown);
        }
    }

    private static void Print(Transform transform, int depth)
    {
        // An inactive object hides its whole subtree, including a root given by name.
        if (!transform.gameObject.activeInHierarchy) return;
        Console.WriteLine(new string(' ', 2 * depth) + transform.name + " " + transform.position);
        for (var i = 0; i < transform.childCount; i++) Print(transform.GetChild(i), depth + 1);
    }
}
