/*
 * Main registers the scene builders before loading MainMenu, because Load runs whatever builder is
 * stored under that name. It then runs one frame so Awake and Start have run before the first
 * snapshot. Each input line goes to Command, which tries a wait, then a key name, then a button of
 * whichever manager is in the scene. A key or button press is followed by one frame so its effects
 * show in the snapshot that Screen builds next.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Does Unity's part for the scripts: loads MainMenu, runs the frames, and passes on the typed keys
/// and button presses, one command a line, printing what the screen shows after each.
/// </summary>
public class Program
{
    static readonly string[] Panels = { "Loading", "Tutorial", "PauseMenu", "GameOverMenu", "Lock", "VideoButton" };

    static void Main()
    {
        Scenes.Register();
        Engine.Load("MainMenu");
        Engine.Frame();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Command(line.Trim());
            Console.WriteLine(Screen());
        }
    }

    public static void Command(string command)
    {
        string[] words = command.Split(' ');
        // A wait runs whole fixed frames: "wait 1" is Math.Round(1 / 0.02) = 50 frames. The
        // invariant culture makes "0.5" parse the same on any machine.
        if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            Engine.Run(seconds);
            return;
        }
        // Numeric text such as "9" also parses into a KeyCode, so IsDefined keeps only values that
        // name a key. The key counts as down only for the one frame that follows.
        if (Enum.TryParse(command, out KeyCode key) && Enum.IsDefined(key))
        {
            Engine.Press(key);
            Engine.Frame();
            return;
        }
        var menu = Object.FindObjectOfType<MainManager>();
        var gm = Object.FindObjectOfType<GameManager>();
        // Each when guard needs the manager that owns the button, so a Game button sent in
        // MainMenu falls to null and is reported rather than throwing.
        Action press = command switch
        {
            "Play" or "Arrow" when menu != null => () => menu.Button(command),
            "Jump" or "Attack" when gm != null => () => gm.MobileInput(command),
            "Pause" or "ClosePause" or "Restart" or "MainMenu" or "CloseTutorial" when gm != null => () => gm.Buttons(command),
            "Video" when gm != null => () => Object.FindObjectOfType<Admob_Runner>().ShowRewardedVideo(),
            _ => null
        };
        if (press == null)
        {
            Console.WriteLine("No handler for \"" + command + "\" in " + Engine.SceneName);
            return;
        }
        press();
        Engine.Frame();
    }

    public static string Screen()
    {
        // Only objects active in the hierarchy are found, so a panel is listed only while it and
        // all its parents are active.
        string screen = Engine.SceneName + ": " + string.Join(", ", Object.FindObjectsOfType<Text>().Select(t => t.name + "=" + t.text))
            + "; shown: " + string.Join(", ", Object.FindObjectsOfType<Transform>().Select(t => t.name).Where(Panels.Contains));
        var player = Object.FindObjectOfType<PlayerController>();
        if (player != null)
        {
            Vector3 p = player.transform.position;
            screen += string.Format(CultureInfo.InvariantCulture, "; player ({0:0.0}, {1:0.0}), hearts {2}", p.x, p.y, player.HealthImage.Count(h => h.activeSelf));
        }
        return screen;
    }
}
