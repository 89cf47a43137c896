using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the start as a player runs it: each Play is a new start of the game (its static fields begin anew), fed the
// input lines, and returns what it printed. Plays of one Game share the device's saved data.
public class Game
{
    /// <summary>
    /// One folder per Game: its Runs share saved data, and other Games never see it.
    /// </summary>
    public readonly string data = Directory.CreateTempSubdirectory("traincrisis").FullName;

    // Where the common places of the screen are (800 x 480), to click them.
    public const string Menu = "wait 6.5\n", Play = "click 400 320\n", Mute = "click 43 437\nwait 0.1\n", Back = "click 64 416\n";
    public const string Ok = "click 400 328\n", Yes = "click 480 328\n", No = "click 320 328\n";
    public const string Eras = Menu + Play + "wait 1.2\n", Steam = Eras + "click 400 240\nwait 3\n";
    public const string Ready = "click 240 48\n", TutorialPlay = "click 400 376\n", Pause = "click 64 64\n";
    public const string Next = "click 560 328\n", Levels = "click 240 328\n", Restart = "click 400 328\n";
    public const string Level1 = Steam + "click 90 90\nwait 5\n" + TutorialPlay + Ready, Switch1 = "click 491 210\n";

    class Start : AssemblyLoadContext
    {
        public Start() : base(true) { }

        protected override Assembly Load(AssemblyName name)
        {
            var file = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            // These three load anew in each Start, so every Run gets fresh static fields;
            // returning null leaves other assemblies to the default context, shared with the
            // tests.
            return name.Name is "UnityEngine" or "Assembly-CSharp" or "example" ? LoadFromAssemblyPath(file) : null;
        }
    }

    public string Run(string input, string args = "", Action<Assembly> before = null)
    {
        // This setting is process-wide, like the console redirection, so parallel runs would mix
        // their data and output.
        Environment.SetEnvironmentVariable("TRAINCRISIS_DATA", data);
        var start = new Start();
        var example = start.LoadFromAssemblyName(new AssemblyName("example"));
        // before gets this Run's own UnityEngine, so it can set that copy's statics before Main
        // starts.
        before?.Invoke(start.LoadFromAssemblyName(new AssemblyName("UnityEngine")));
        var stdout = Console.Out;
        var output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        try
        {
            example.GetType("Program").GetMethod("Main").Invoke(null, new object[] { args.Split(' ', StringSplitOptions.RemoveEmptyEntries) });
        }
        finally
        {
            Console.SetOut(stdout);
            start.Unload();
        }
        return output.ToString();
    }

    // What the last "screen" or "scene" command printed.
    public static string Last(string output, string command = "screen")
    {
        // A command never printed gives -1 + 1 = 0, so the whole output comes back.
        return output.Substring(output.LastIndexOf("\n" + command + " ") + 1);
    }

    // The line of a screen or scene that starts with these words.
    public static string Line(string text, string start)
    {
        return text.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith(start)) ?? "";
    }

    public string Saved(string key)
    {
        var line = File.ReadAllLines(Path.Combine(data, "PlayerPrefs.txt")).FirstOrDefault(l => l.StartsWith(key + "\t"));
        // A key that was never saved gives null.
        return line?.Split('\t')[1];
    }

    public void Save(params string[] lines)
    {
        File.WriteAllLines(Path.Combine(data, "PlayerPrefs.txt"), lines);
    }
}
