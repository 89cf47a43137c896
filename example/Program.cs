// The start: plays the Unity player's part. It loads scene 0 (or the scene named as an argument), runs frames,
// takes a player's input from its standard input, one command a line, and prints what is on the screen.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // Invariant culture makes command numbers parse with a dot and print the same way on any
        // machine: "0.5" reads as a half, and speeds print as "3.5", never "3,5".
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string start = "0";
        // "--lite" and "--android" may come in any order; any other argument names the start
        // scene, and if several are given the last one wins.
        foreach (var arg in args)
        {
            if (arg == "--lite") LevelSelection.isLite = true;
            else if (arg == "--android") Application.platform = RuntimePlatform.Android;
            else start = arg;
        }
        // Scenes must be registered before a name can be looked up or a scene loaded.
        Scenes.Register();
        int index;
        // A number is taken as the scene's index as it stands; anything else is looked up by name,
        // and a negative index from either way ends the run below.
        if (!int.TryParse(start, out index)) index = Player.SceneIndex(start);
        if (index < 0)
        {
            Console.WriteLine("no scene is named " + start);
            return;
        }
        // A level named at the start is the era's level that the level selection would have chosen.
        for (int w = 0; w < LevelSelection.LevelPath.Length; w++)
            for (int i = 0; i < LevelSelection.LevelNumbers[w].Length; i++)
                if (start == LevelSelection.LevelPath[w] + LevelSelection.LevelNumbers[w][i].ToString("00"))
                {
                    // currentLevel counts from 1: if LevelNumbers[w] is {1, 3}, a start of
                    // LevelPath[w] + "03" sets currentLevel to 2.
                    MainMenu.currentWorld = w;
                    MainMenu.currentLevel = i + 1;
                }
        // One frame runs before any input is read, so a first "screen" already shows what the
        // scene draws.
        Player.Load(index);
        Player.Frame();
        string line;
        while (!Player.quit && (line = Console.ReadLine()) != null) Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        // Preferences are written once, after input runs out or the game sets Player.quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A point is exactly two numbers after the command word, with y counted from the top of the
    /// screen; "wait" and "key" take seconds instead.
    /// </summary>
    static void Run(string[] c)
    {
        float x = 0, y = 0, seconds = 0;
        bool point = c.Length == 3 && float.TryParse(c[1], out x) && float.TryParse(c[2], out y);
        // Input.mousePosition counts y from the bottom, so y is flipped: on a screen 480 high,
        // "click 10 30" puts the mouse at (10, 450).
        if (point) Input.mousePosition = new Vector3(x, Screen.height - y, 0);
        string command = c.Length > 0 ? c[0] : "";
        if (command == "wait" && c.Length == 2 && float.TryParse(c[1], out seconds)) Wait(seconds);
        else if (command == "click" && point) Frames(() => Input.mouseButton = true, () => Input.mouseButton = false);
        else if (command == "press" && point) Frames(() => Input.mouseButton = true);
        else if (command == "move" && point) Frames(() => { });
        else if (command == "release" && point) Frames(() => Input.mouseButton = false);
        else if (command == "touch" && point)
            Frames(() => Input.touches.Add(new Touch { position = Input.mousePosition, phase = TouchPhase.Began }), () => Input.touches.Clear());
        else if (command == "key" && (c.Length == 2 || c.Length == 3 && float.TryParse(c[2], out seconds)) && Enum.TryParse(c[1], out KeyCode key))
        {
            // The key stays down for the given seconds, or for one frame when none or too few are
            // given, and is then released for one more frame: at 30 frames a second, "key Space
            // 0.5" holds it for 15 frames.
            Input.keys.Add(key);
            Wait(Math.Max(seconds, 1f / Application.targetFrameRate));
            Frames(() => Input.keys.Clear());
        }
        else if (command == "screen") PrintScreen();
        else if (command == "scene") PrintScene();
        else Console.WriteLine("can't read: " + string.Join(" ", c));
    }

    static void Wait(float seconds)
    {
        // Frames are counted by rounding: 0.5 s at 30 frames a second runs 15 frames, while 0.01 s
        // runs none.
        for (int n = (int)Math.Round(seconds * Application.targetFrameRate); n > 0; n--) Player.Frame();
    }

    // Each change of input lasts one frame.
    static void Frames(params Action[] steps)
    {
        // So "click" gives one frame with the button down and then one with it up, which the GUI
        // reads as a press followed by a release.
        foreach (var step in steps) { step(); Player.Frame(); }
    }

    static void PrintScreen()
    {
        Console.WriteLine("screen " + Application.loadedLevelName);
        // Only what the last frame drew is listed, leaving out anything with alpha of 0.01 or
        // less.
        foreach (var d in GUI.drawn.Where(d => d.alpha > 0.01f)) Console.WriteLine("  " + d);
        foreach (var sound in AudioListener.heard) Console.WriteLine("  sound " + sound);
        // Sounds are cleared once printed, so each is listed only by the first "screen" after it
        // played.
        AudioListener.heard.Clear();
    }

    static void PrintScene()
    {
        Console.WriteLine("scene " + Application.loadedLevelName);
        // The first object with a Camera, in Player.Objects order, gives the view; with none, no
        // screen positions are printed.
        var cam = Player.Objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
        foreach (var o in Player.Objects)
        {
            var p = o.transform.position;
            var s = "  " + o.name + " " + p;
            // Only objects with a Collider get a screen position, and those numbers count y from
            // the top, so they can be given back to "click".
            if (cam && o.GetComponent<Collider>()) s += " screen " + OnScreen(cam, p);
            var train = o.GetComponent<TrainMovement>();
            if (train) s += string.Format(" speed {0:0.0}", train.vel_act) + (train.finalizado ? train.finalizado_ok ? " finished ok" : " finished wrong" : "") + (train.descarrilado == 1 ? " derailed" : "");
            var car = o.GetComponent<CarMovement>();
            if (car) s += string.Format(" speed {0:0.0}", car.vel_act) + (car.descarrilado == 1 ? " derailed" : "");
            var r = o.GetComponent<Renderer>();
            // A glow reads "hidden" when its renderer is off, else "red" or "green" on an exact
            // colour match, and "shown" for any other colour.
            if (r && o.GetComponent<HighlightPlane>()) s += !r.enabled ? " hidden" : r.material.color == Color.red ? " red" : r.material.color == Color.green ? " green" : " shown";
            var signal = o.GetComponent<Semaforo>();
            if (signal) s += signal.cerrado ? " stop" : " go";
            var anim = o.GetComponent<Animation>();
            // Each enabled clip prints with its normalized time, so a clip halfway through shows
            // 0.50.
            if (anim) foreach (AnimationState state in anim) if (state.enabled) s += string.Format(" playing {0} {1:0.00}", state.name, state.normalizedTime);
            if (r && r.material.GetTexture("_MainTex")) s += " uv " + r.material.GetTextureOffset("_MainTex");
            // num_clicks is static, so every object with a WorldUpdater prints the same count.
            if (o.GetComponent<WorldUpdater>()) s += " clicks " + WorldUpdater.num_clicks;
            Console.WriteLine(s);
        }
    }

    // Where a point of the world shows, from the top left corner.
    static Vector2 OnScreen(Camera cam, Vector3 p)
    {
        // Undoing the camera's rotation puts the point in camera space with z ahead: for a camera
        // 150 up and turned 90 degrees about x, a point straight below comes out at (0, 0, 150).
        var local = Quaternion.Inverse(cam.transform.rotation) * (p - cam.transform.position);
        // t is the tangent of half the vertical field of view; x is also divided by the aspect
        // ratio so both axes span -1 to 1 across the screen.
        float t = (float)Math.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2);
        // With a 60 degree field on a 640 by 480 screen, a point 10 units east of that camera's
        // spot gives (10/150/(0.577 x 1.333) + 1)/2 x 640, about 348.
        float sx = (local.x / local.z / (t * Screen.width / Screen.height) + 1) / 2 * Screen.width;
        float sy = (local.y / local.z / t + 1) / 2 * Screen.height;
        // y is flipped to count from the top: a point 10 units north gives sy of about 268 on that
        // screen, so 212 is returned.
        return new Vector2((float)Math.Round(sx), (float)Math.Round(Screen.height - sy));
    }
}
