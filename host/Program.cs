// The start: plays the Unity player's part for the game (the boot scene holding _startGame) or,
// with the argument StoryEditor, for the story editor. Runs frames for a few seconds and prints the log.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : GameHost.BootScene;
        float seconds = args.Length > 1 ? float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : 12;
        string root = FindRoot(AppContext.BaseDirectory);
        GameHost.Install(Path.Combine(root, "src"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StoryPlayer"));
        GameHost.Run(scene, seconds);
        Console.WriteLine("The scene after " + seconds + " s:");
        Console.Write(GameHost.Tree(5));
        return 0;
    }

    static string FindRoot(string dir)
    {
        while (dir != null && !File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir ?? Directory.GetCurrentDirectory();
    }
}
