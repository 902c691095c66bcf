// The host: does the Unity player's part and no more. It sets the data folder, loads the game's
// scene (src/GameScene.cs) and runs frames with the commands read from standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    const float Step = 1f / 60f;

    static int Main()
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        if (string.IsNullOrEmpty(data))
        {
            data = Path.Combine(AppContext.BaseDirectory, "data");
        }
        Directory.CreateDirectory(data);
        EngineHost.DataPath = data;

        GameScene.Register();
        SceneManager.LoadScene(GameScene.Name);
        EngineHost.Frame(Step);

        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            if (line == "quit")
            {
                break;
            }
            Run(line);
        }
        return 0;
    }

    static void Run(string line)
    {
        string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait":
                float seconds;
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    Console.WriteLine("wait needs a number of seconds");
                    return;
                }
                for (int i = Mathf.RoundToInt(seconds / Step); i > 0 && !EngineHost.QuitRequested; i--)
                {
                    EngineHost.Frame(Step);
                }
                return;
            case "tap":
                if (arg != "left" && arg != "right")
                {
                    Console.WriteLine("tap needs left or right");
                    return;
                }
                EngineHost.Tap(new Vector2(arg == "left" ? Screen.width * 0.25f : Screen.width * 0.75f, Screen.height * 0.5f));
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(arg, true, out key))
                {
                    Console.WriteLine("unknown key: " + arg);
                    return;
                }
                EngineHost.Key(key);
                break;
            case "click":
                GameObject target = GameObject.Find(arg);
                Button button = target == null ? null : target.GetComponent<Button>();
                if (button == null)
                {
                    Console.WriteLine(target == null ? "no active object named " + arg : arg + " has no Button");
                    return;
                }
                if (!button.interactable || !button.isActiveAndEnabled)
                {
                    Console.WriteLine(arg + " is not interactable");
                    return;
                }
                try
                {
                    button.onClick.Invoke();
                }
                catch (Exception e)
                {
                    EngineHost.LogException(e);
                }
                break;
            case "pause":
                EngineHost.Pause(true);
                break;
            case "resume":
                EngineHost.Pause(false);
                break;
            default:
                Console.WriteLine("unknown command: " + parts[0]);
                return;
        }
        EngineHost.Frame(Step);
    }
}
