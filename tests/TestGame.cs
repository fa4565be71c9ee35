using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the game as the host does, on a temporary copy of the data folder (src/Resources and the
/// language packs) with an empty persistent folder, so jobs that write files leave src/ alone.
/// </summary>
public static class TestGame
{
    public static readonly string Src = Path.Combine(FindRoot(AppContext.BaseDirectory), "src");

    public static string DataPath { get { return Application.dataPath; } }

    static StringWriter s_log;
    /// <summary>What the game and the engine printed since Open.</summary>
    public static string Log { get { return s_log.ToString(); } }
    /// <summary>Fails when a script's exception or an error was logged since Open.</summary>
    public static void AssertNoErrors() { Assert.DoesNotContain("Error: ", Log); }

    /// <summary>A fresh player: no objects, the game's static state as at a first start.</summary>
    public static void Open()
    {
        Console.SetOut(s_log = new StringWriter());
        string root = Path.Combine(Path.GetTempPath(), "storyplayer-tests", Guid.NewGuid().ToString("N"));
        Copy(Path.Combine(Src, "Resources"), Path.Combine(root, "Resources"));
        Copy(Path.Combine(Src, "CxLanguage", "Resources"), Path.Combine(root, "CxLanguage", "Resources"));
        GameHost.Install(root, Path.Combine(root, "persistent"));
        SceneManager.s_currentScene = SceneManager.SceneName.none;
        SetStatic(typeof(PlayerData), "_data", null);
        as_baseItem.useBound = false;   // the editor turns on its items' frames
    }

    /// <summary>Opens a scene as the player does and runs frames for the given time.</summary>
    public static void Run(string scene, float seconds) { GameHost.Run(scene, seconds); }

    public static void Frames(float seconds) { GameHost.Frames(seconds); }

    /// <summary>The first script of a type in the scene, active or not.</summary>
    public static T Find<T>() where T : Component
    {
        foreach (GameObject root in Engine.Roots())
        {
            T[] found = root.GetComponentsInChildren<T>(true);
            if (found.Length > 0) return found[0];
        }
        return null;
    }

    public static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    static void Copy(string from, string to)
    {
        if (!Directory.Exists(from)) return;
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }

    static string FindRoot(string dir)
    {
        while (!File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}
