// The host example: plays the Unity player's part for the game's scripts. Runs frames of 1/30 s, reads one
// typed command a line from standard input and prints a status line after each.
// usage: Host [firstScene=Logo] [language=E]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    private const float Frame = 1f / 30;

    private static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow },
        { "a", KeyCode.A }, { "s", KeyCode.S }, { "d", KeyCode.D }, { "enter", KeyCode.Return }, { "esc", KeyCode.Escape },
        { "joy0", KeyCode.JoystickButton0 }, { "joy1", KeyCode.JoystickButton1 }, { "joy2", KeyCode.JoystickButton2 },
        { "joy6", KeyCode.JoystickButton6 }, { "joy7", KeyCode.JoystickButton7 }
    };

    public static int Main(string[] args)
    {
        HostGame.Setup(args.Length > 1 ? args[1] : "E");
        Engine.LoadScene(args.Length > 0 ? args[0] : "Logo");
        Console.WriteLine("commands: down|up|press <key> [s], axis <Horizontal|Vertical> <v>, joystick on|off, wait <s>,");
        Console.WriteLine("  tap|touch|release <object>, load <scene>, focus on|off, status, quit; keys: " + string.Join(" ", keys.Keys));
        Console.WriteLine(Status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            try
            {
                Execute(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("? " + e.Message);
            }
            Console.WriteLine(Status());
        }
        return 0;
    }

    /// <summary>Runs one typed command.</summary>
    public static void Execute(string[] words)
    {
        bool named = words[0] == "tap" || words[0] == "touch" || words[0] == "release";
        string arg = named ? string.Join(" ", words.Skip(1)) : words.Length > 1 ? words[1] : "";
        float seconds = words.Length > 2 && !named ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0;
        switch (words[0])
        {
            case "down":
                Engine.KeyDown(keys[arg]);
                Engine.Step(Frame);
                break;
            case "up":
                Engine.KeyUp(keys[arg]);
                Engine.Step(Frame);
                break;
            case "press":
                Engine.KeyDown(keys[arg]);
                Engine.Step(Frame);
                Engine.Run(seconds);
                Engine.KeyUp(keys[arg]);
                Engine.Step(Frame);
                break;
            case "axis":
                Engine.SetAxis(arg, seconds);
                Engine.Step(Frame);
                break;
            case "joystick":
                Engine.SetJoysticks(arg == "on" ? new[] { "Controller (Xbox One For Windows)" } : new string[0]);
                Engine.Step(Frame);
                break;
            case "wait":
                Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "tap":
            case "touch":
            case "release":
                Pointer(Find(arg), words[0]);
                Engine.Step(Frame);
                break;
            case "load":
                Engine.LoadScene(arg);
                Engine.Step(Frame);
                break;
            case "focus":
                Engine.Focus(arg == "on");
                Engine.Step(Frame);
                break;
            case "status":
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    public static GameObject Find(string name)
    {
        GameObject found = Engine.LiveObjects().LastOrDefault(go => go.name == name);
        if (found == null)
        {
            throw new ArgumentException("no active object named " + name);
        }
        return found;
    }

    /// <summary>A finger on a UI object: down (touch), up (release), or both and a click (tap).</summary>
    public static void Pointer(GameObject target, string how)
    {
        PointerEventData data = new PointerEventData(null) { position = target.transform.position };
        if (how != "release")
        {
            foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>())
            {
                handler.OnPointerDown(data);
            }
        }
        if (how != "touch")
        {
            foreach (IPointerUpHandler handler in target.GetComponents<IPointerUpHandler>())
            {
                handler.OnPointerUp(data);
            }
        }
        if (how == "tap")
        {
            target.GetComponent<Button>()?.onClick.Invoke();
        }
    }

    /// <summary>Scene, survivor position and animation, matches, breath, open popups with their text, achievements.</summary>
    public static string Status()
    {
        List<string> parts = new List<string> { "scene=" + Engine.SceneName };
        Survivor survivor = UnityEngine.Object.FindObjectOfType<Survivor>();
        if (Engine.SceneName == "Game")
        {
            parts.Add("stage=" + GameData.Instance.GetContinueStage());
        }
        if (survivor != null)
        {
            Vector3 p = survivor.transform.localPosition;
            parts.Add(string.Format(CultureInfo.InvariantCulture, "survivor=({0:F2},{1:F2}) state={2} anim={3}", p.x, p.y,
                typeof(Survivor).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(survivor),
                survivor.GetComponent<SkeletonAnimation>().AnimationName));
            parts.Add("matches=" + UserData.Instance.GetMatchCount());
            GameScene scene = UnityEngine.Object.FindObjectOfType<GameScene>();
            parts.Add(string.Format(CultureInfo.InvariantCulture, "breath={0:F2}", scene.breatheImg.color.a));
        }
        foreach (PopupManager manager in Engine.LiveObjects().Select(go => go.GetComponent<PopupManager>()).Where(m => m != null))
        {
            foreach (DefaultPopup popup in manager.GetComponentsInChildren<DefaultPopup>())
            {
                Text text = popup.GetComponentInChildren<Text>();
                parts.Add("popup=" + popup.name + (text != null ? " \"" + text.text.Replace("\n", " ") + "\"" : ""));
            }
        }
        List<string> unlocked = new List<string>();
        foreach (string name in Enum.GetNames(typeof(AchievementName)))
        {
            if (SteamUserStats.GetAchievement("SW_" + name, out bool achieved) && achieved)
            {
                unlocked.Add(name);
            }
        }
        parts.Add("achievements=[" + string.Join(",", unlocked) + "]");
        return string.Join(" ", parts);
    }
}
