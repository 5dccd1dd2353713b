using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one process-wide world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The one way the tests start the game: through the example's scenes and commands, as a player would.
/// </summary>
public static class Play
{
    public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    /// <summary>A new run on an empty profile.</summary>
    public static Game New(string backend = null, params string[] auto)
    {
        Stop();
        if (Directory.Exists(DataDir))
        {
            Directory.Delete(DataDir, true);
        }
        Directory.CreateDirectory(DataDir);
        return Restart(backend, auto);
    }

    /// <summary>Quits and starts the program again on the same data folder; its static caches start empty, as in a new process.</summary>
    public static Game Restart(string backend = null, params string[] auto)
    {
        Stop();
        // Touching the standalone backend fixes its log file path, so the data path is set first.
        EngineHost.SetDataPath(DataDir);
        var standalone = typeof(CalvinorBackendStandalone);
        standalone.GetField("STATE", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        standalone.GetField("LogWriter", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        return new Game(DataDir, backend, auto.Length == 0 ? null : auto);
    }

    static void Stop()
    {
        EngineHost.Quit();
        EngineHost.Reset();
    }

    /// <summary>A new run, logged in from the login screen and waiting in the menu.</summary>
    public static Game InMenu(string backend = null)
    {
        var game = New(backend);
        game.Run("type User alice");
        game.Run("click Login");
        game.Wait(1.5f);
        return game;
    }

    /// <summary>Selects a chapter in the menu and starts it with Next.</summary>
    public static void StartChapter(this Game game, int chapter)
    {
        game.Run("click Chapter" + chapter);
        game.Run("click Next");
        game.Wait(1.5f);
    }

    public static string Scene => SceneManager.GetActiveScene().name;

    public static GameObject Find(string name) => GameObject.Find(name);

    public static string Log => File.ReadAllText(Path.Combine(DataDir, "CalvinorLog.txt"));

    /// <summary>What the program printed while action ran (the engine's log goes to the console).</summary>
    public static string Printed(Action action)
    {
        var stdout = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return output.ToString();
    }
}
