// Drives the game as Start/ joins it: its scenes and prefabs, the stand-in's player loop and input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    public static readonly string SavePath;

    static Game()
    {
        // A folder per process keeps the tests' saves apart from the game's own save folder and
        // from other runs.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "blast-tests-" + Environment.ProcessId);
        SavePath = Path.Combine(Application.persistentDataPath, "save.json");
        Scenes.Register();
    }

    // A fresh start in the main menu: no save, no input, not connected.
    public static MainMenu Menu()
    {
        File.Delete(SavePath);
        // Cleared together with the file, so no earlier test leaves _data behind.
        typeof(GameSaver).GetField("_data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Input.ResetInputAxes();
        PhotonNetwork.OfflineMode = false;
        PhotonNetwork.Disconnect();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        // LoadScene only queues the scene. It is built at the end of the first frame, and its
        // scripts get Start in the second.
        Frames(2);
        return Find<MainMenu>();
    }

    // Singleplayer, as the menu's button starts it; past the first 2 s when the ship must meet things.
    public static Player Solo(int frames = 3)
    {
        Menu();
        Find<RoomJoiner>().GotoSingleplayer();
        Frames(frames);
        return Find<Player>();
    }

    public static void Frames(int count) => PlayerLoop.Run(count);

    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    public static GameObject[] Named(string name) => Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(o => o.name == name).ToArray();

    /// <summary>
    /// Held for one frame and released in the next, so GetButtonDown and GetButtonUp are each true
    /// for exactly one frame.
    /// </summary>
    public static void Press(string button)
    {
        Input.SetButton(button, true);
        Frames(1);
        Input.SetButton(button, false);
        Frames(1);
    }

    public static void WriteSave(GameData data) => File.WriteAllText(SavePath, JsonUtility.ToJson(data));

    public static string Log(Action action)
    {
        var output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(output);
        }
        return log.ToString();
    }

    public static string[] Notifications() => Object.FindObjectsOfType<Notification>().Select(n => n.descTxt.text).ToArray();
}
