// The scenes that Unity would load, built in code out of the game's own scripts as the editor would have laid them:
// scene 0 (the main menu), and for each era its intro, its levels and its final scene. Track pieces lie on cells of 5 units.
using System;
using UnityEngine;

public static class Scenes
{
    static readonly Action[] levels = { Level1, Level2, Level3, Level4 };

    public static void Register()
    {
        Player.AddScene("MainMenu", MainMenuScene);
        for (int era = 0; era < LevelSelection.LevelCount.Length; era++)
        {
            // An era with no levels gets no scenes at all, not even its films.
            if (LevelSelection.LevelCount[era] == 0) continue;
            string path = LevelSelection.LevelPath[era];
            Player.AddScene(path + "intro", () => Obj("film", 0, 0, 0).AddComponent<Cutscene>());
            Player.AddScene(path + "final", () => Obj("film", 0, 0, 0).AddComponent<Cutscene>().final = true);
            // Level scenes are named with two digits, e.g. path + "03", the same names Program
            // matches against its argument. levels[n - 1] needs n from 1 to 4.
            foreach (int n in LevelSelection.LevelNumbers[era]) Player.AddScene(path + n.ToString("00"), levels[n - 1]);
        }
    }

    static void MainMenuScene()
    {
        var cam = Obj("Main Camera", 0, 0, 0);
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioSource>().clip = Clip("menu music");
        cam.AddComponent<MainMenu>();
    }

    // A red train and its wagon, a switch: the curve leads to the red end, the straight way to broken track.
    static void Level1()
    {
        Camera(10, -5, 1, "Click the switch, so that the red train turns to the red end of the line. Then press play.");
        Line(-25, 0, 10, 0);
        // The switch's 2x2 block is centred on a cell corner, 2.5 off the 5-unit grid; (10, -9) is
        // its lever.
        Switch(17.5f, -2.5f, 180, 10, -9);
        Rail(25, 0, 0);
        Rail(20, -10, 90);
        End(20, -15, 90, 1);
        // Colour 1 is red. Facing 90 sets the train heading east, with its wagon 4.5 units to the
        // west.
        Train(1, -12, 0, 90, true);
    }

    // A red train picks up two passengers at a station and crosses the line of a blue train held at a signal.
    static void Level2()
    {
        // Index 0 of the passenger counts is red, since Station makes prefab i from colours[i +
        // 1].
        Camera(5, 0, 2, "").targetPassengers = new[] { 2, 0, 0, 0 };
        Line(-25, 0, -10, 0);
        Station(0, 0, new[] { 2, 0, 0, 0 });
        Rail(10, 0, 0);
        Cross(15, 0);
        Rail(20, 0, 0);
        Curve(27.5f, 2.5f, 270);
        Rail(30, 10, 90);
        End(30, 15, 90, 1);
        Train(1, -20, 0, 90, true);
        Line(15, -20, 15, -10);
        Signal("Railway_semaforo", 15, -5, 90);
        Line(15, 5, 15, 10);
        End(15, 15, 90, 2);
        // Facing north, toward the signal at z = -5.
        Train(2, 15, -16, 0, false);
    }

    // A green train fills up at a bank, waits at rocks for TNT, and a switch could send it to the red end.
    static void Level3()
    {
        var world = Camera(2, -3, 2, "");
        world.targetMoney = 100;
        world.numTNT = 1;
        Line(-30, 0, -20, 0);
        Bank(-10, 0, 3);
        Rail(0, 0, 0);
        Signal("Railway_rocks", 5, 0, 0);
        Rail(10, 0, 0);
        Switch(17.5f, -2.5f, 180, 12, 8);
        Rail(25, 0, 0);
        End(30, 0, 0, 3);
        Rail(20, -10, 90);
        End(20, -15, 90, 1);
        Train(3, -25, 0, 90, false);
        Cow(3, 7);
        Cow(7, -6);
        Cow(-25, 12);
        var river = Obj("river", -10, 0, 12);
        river.AddComponent<Renderer>().material.SetTexture("_MainTex", new Texture2D { name = "water" });
        var uv = river.AddComponent<UVAnimation>();
        uv.USpeed = 0.1f;
        uv.typeTextureNames = new[] { "_MainTex" };
        var bell = Obj("bell", 0, 0, 0);
        Box(bell, new Vector3(2, 2, 4), true);
        bell.AddComponent<AudioSource>().clip = Clip("bell");
        bell.AddComponent<PlayAudioOnTrain>();
    }

    // A yellow train crosses a road: the level crossing's barrier holds the cars back while it passes. The road turns north.
    static void Level4()
    {
        Camera(5, 0, 1, "");
        var road = new GameObject[6];
        // Six straight pieces 10 apart, centred at x = -32.5, -22.5, … 17.5; the barrier takes
        // pieces 2, 3 and 5.
        for (int i = 0; i < road.Length; i++) road[i] = Obj("road", -32.5f + 10 * i, 0, 2.5f).AddComponent<Road_01>().gameObject;
        Obj("road", 29.57f, 0, 5.55f).AddComponent<Road_curve>();
        Obj("road", 32.62f, 0, 17.5f, 90).AddComponent<Road_01>();
        Obj("road", 32.62f, 0, 27.5f, 90).AddComponent<Road_01>();
        var barrier = Obj("level crossing", 14, 0, 9);
        Box(barrier, new Vector3(4, 3, 4), false, Clickable);
        Highlight(barrier);
        foreach (var dummy in new[] { "dummy_01", "dummy_02" })
        {
            // Each pole hangs under a dummy, which hangs under the barrier; the animation is on
            // the pole.
            var pole = Obj("barrier", 14, 0, 9, 0, Obj(dummy, 14, 0, 9, 0, barrier));
            var anim = pole.AddComponent<Animation>();
            anim.AddClip("barrier_down", 1);
            anim.AddClip("barrier_up", 1);
        }
        var b = barrier.AddComponent<Barrier>();
        b.tramo1 = road[2];
        b.tramo2 = road[3];
        b.tramo3 = road[5];
        b.greenlight_clip = Clip("green light");
        Line(10, -25, 10, 15);
        End(10, 20, 90, 4);
        Train(4, 10, -18, 0, false);
        Car("car", -10, 0.3f, 90, 5);
        Car("fast car", -30, 0.3f, 90, 12);
        Car("car", 30.52f, 20, 180, 5);
        Car("broken-down car", 34.82f, 20, 0, 0);
    }

    /// <summary>
    /// The parent is set first and the world position after, so the object ends at (x, y, z)
    /// whatever its parent. Rotation only turns about the vertical axis.
    /// </summary>
    static GameObject Obj(string name, float x, float y, float z, float rot = 0, GameObject parent = null)
    {
        var go = new GameObject(name);
        if (parent) go.transform.parent = parent.transform;
        go.transform.position = new Vector3(x, y, z);
        go.transform.rotation = Quaternion.Euler(0, rot, 0);
        return go;
    }

    static GameObject Obj(string name, float x, float z, GameObject parent) { return Obj(name, x, 0, z, 0, parent); }

    // The layer of what the player clicks: a tap on the phone looks for it alone.
    const int Clickable = 9;

    /// <summary>
    /// The centre is raised by half the height so the box stands on the object's origin: a box 3
    /// high is centred at 1.5. The layer is 0 unless one is given.
    /// </summary>
    static Collider Box(GameObject go, Vector3 size, bool trigger, int layer = 0)
    {
        go.layer = layer;
        var box = go.AddComponent<Collider>();
        box.size = size;
        box.center = new Vector3(0, size.y / 2, 0);
        box.isTrigger = trigger;
        return box;
    }

    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    static void Highlight(GameObject parent)
    {
        var p = parent.transform.position;
        var plane = Obj("hilight_plane", p.x, p.z, parent);
        plane.AddComponent<Renderer>();
        plane.AddComponent<HighlightPlane>();
    }

    static WorldUpdater Camera(float x, float z, int minClicks, string tutorial)
    {
        var cam = Obj("Main Camera", x, 150, z);
        // Pitched 90 degrees from 150 units up, the camera looks straight down, with north at the
        // top of the screen.
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        cam.AddComponent<Camera>();
        cam.AddComponent<NoiseMovement>();
        var world = cam.AddComponent<WorldUpdater>();
        world.minClicks = minClicks;
        world.tutorial = tutorial;
        return world;
    }

    static Railway_1x1 Rail(float x, float z, float rot, GameObject parent = null)
    {
        return Obj("Railway_1x1", x, 0, z, rot, parent).AddComponent<Railway_1x1>();
    }

    // Straight rails on each cell from one point to another, east or north.
    static void Line(float x0, float z0, float x1, float z1)
    {
        // Both ends are included, one rail per 5 units: Line(-25, 0, 10, 0) lays 8 rails from x =
        // -25 to 10. Rails running north are turned 90.
        for (int i = 0; i <= (x1 - x0 + z1 - z0) / 5; i++) Rail(x0 + (x1 > x0 ? 5 * i : 0), z0 + (z1 > z0 ? 5 * i : 0), z1 > z0 ? 90 : 0);
    }

    /// <summary>
    /// Colour numbers index this: 0 grey, 1 red, 2 blue, 3 green, 4 yellow. Trains, ends and
    /// passengers share them.
    /// </summary>
    static readonly string[] colours = { "grey", "red", "blue", "green", "yellow" };

    // The end of a line: a braking rail of one colour.
    static void End(float x, float z, float rot, int color)
    {
        var rail = Rail(x, z, rot);
        rail.name = "end " + colours[color];
        rail.frenando = true;
        rail.color = color;
    }

    static void Curve(float x, float z, float rot) { Obj("Railway_2x2_curve", x, 0, z, rot).AddComponent<Railway_2x2_curve>(); }

    static void Cross(float x, float z) { Obj("Railway_1x1_cross", x, 0, z).AddComponent<Railway_1x1_cross>(); }

    // A switch on a 2x2 block, with its arrow's animations, its glow, and its lever at (lx, lz).
    static void Switch(float x, float z, float rot, float lx, float lz)
    {
        var root = Obj("switch", x, 0, z, rot);
        Box(root, new Vector3(10, 3, 10), false, Clickable);
        root.AddComponent<BifurcClicker>();
        Highlight(root);
        var arrow = Obj("Railway_2x2_bifurc_arrow_02", x, 0, z, rot, root);
        var anim = arrow.AddComponent<Animation>();
        anim.AddClip("1direccio1", 0.5f);
        anim.AddClip("1direccio2", 0.5f);
        var rail = Obj("Railway_2x2", x, 0, z, rot, arrow);
        Obj("railways_bifurc_a_01", x, z, rail).AddComponent<Renderer>();
        Obj("railways_bifurc_b_01", x, z, rail).AddComponent<Renderer>();
        rail.AddComponent<Railway_2x2_bifurc>();
        var lever = Obj("lever", lx, 0, lz);
        Box(lever, new Vector3(2, 3, 2), false, Clickable);
        // The lever works the switch through root, the object that holds the clicker.
        lever.AddComponent<Agulles>().bifurcacion = root;
        anim = lever.AddComponent<Animation>();
        anim.AddClip("lever_01", 0.5f);
        anim.AddClip("lever_02", 0.5f);
    }

    // A locomotive facing rot degrees (0 is north, 90 east), with a wagon behind it if asked.
    static void Train(int color, float x, float z, float rot, bool wagon)
    {
        var loco = Carriage(colours[color] + " train", color, x, z, rot, null);
        // The wagon sits 4.5 units behind, against the heading: facing 90 from (-12, 0), it stands
        // at (-16.5, 0).
        if (wagon) Carriage(colours[color] + " wagon", color, x - 4.5f * Mathf.Sin(rot * Mathf.Deg2Rad), z - 4.5f * Mathf.Cos(rot * Mathf.Deg2Rad), rot, loco);
    }

    static TrainMovement Carriage(string name, int color, float x, float z, float rot, TrainMovement loco)
    {
        var go = Obj(name, x, 0.5f, z, rot);
        go.tag = "Player";
        Box(go, new Vector3(1.5f, 1, 3), false);
        var train = go.AddComponent<TrainMovement>();
        train.color = color;
        // A wagon is told its locomotive; the locomotive gets null.
        train.is_wagon = loco != null;
        train.locomotora = loco;
        // Wheel points lie 1.5 ahead of and behind the centre; tipo_rueda 0 is the front one, 1
        // the back one.
        Wheel<TrainWheelsMove>(go, "TrainPointDel", new Vector3(0, 0, 1.5f)).tipo_rueda = 0;
        Wheel<TrainWheelsMove>(go, "TrainPointTras", new Vector3(0, 0, -1.5f)).tipo_rueda = 1;
        return train;
    }

    static T Wheel<T>(GameObject parent, string name, Vector3 local) where T : Component
    {
        // Made at the world origin; the local position below then places it on its parent.
        var wheel = Obj(name, 0, 0, parent);
        wheel.tag = "trainpoint";
        wheel.transform.localPosition = local;
        wheel.transform.localRotation = Quaternion.identity;
        return wheel.AddComponent<T>();
    }

    // A piece of three rails (tagged "via") along x under a trigger, with its glow.
    static GameObject Platform(string name, float x, float z)
    {
        var go = Obj(name, x, 0, z);
        Box(go, new Vector3(15, 6, 6), true, Clickable);
        // Rails at x - 5, x and x + 5 fill the 15-unit length of the trigger.
        for (int i = -1; i <= 1; i++) Rail(x + 5 * i, z, 0, go).tag = "via";
        Highlight(go);
        return go;
    }

    static void Station(float x, float z, int[] passengers)
    {
        var station = Platform("station", x, z).AddComponent<TrainstationPickup>();
        station.num_passengers = passengers;
        station.PassengerPrefabs = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            station.PassengerPrefabs[i] = Player.Prefab(Obj(colours[i + 1] + " passenger", 0, 0, 0));
            station.PassengerPrefabs[i].AddComponent<Renderer>();
        }
        station.passenger_clip = Clip("passenger");
        station.bipbip_clip = Clip("bipbip");
    }

    static void Bank(float x, float z, int color)
    {
        var bank = Platform("bank", x, z);
        bank.AddComponent<Bank>().trainColor = color;
        var coin = Obj("coin", x, 3, z, 0, Obj("coin-anim", x, z, bank));
        coin.AddComponent<Renderer>();
        coin.AddComponent<Animation>().AddClip("coins", 1, false, "PlayClink");
        coin.AddComponent<CoinsAnim>();
    }

    // A signal, or rocks when named "Railway_rocks": a rail that stops trains, under the object that holds the Semaforo.
    static void Signal(string name, float x, float z, float rot)
    {
        var signal = Obj(name, x, 0, z, rot);
        Box(Rail(x, z, rot, signal).gameObject, new Vector3(5, 3, 5), false, Clickable);
        Highlight(signal);
        signal.AddComponent<Semaforo>();
    }

    static void Cow(float x, float z)
    {
        var cow = Obj("cow", x, 0, z);
        cow.tag = "cow";
        cow.AddComponent<Rigidbody>();
        var anim = cow.AddComponent<Animation>();
        anim.AddClip("idle", 2, true);
        anim.Play();
        Obj("cowshadow", x, z, cow);
        Obj("cow_fuf_unfold3d", x, z, cow);
        cow.AddComponent<Cow>();
    }

    // A car heading rot degrees, driving at most maxSpeed; its model stands on its back, as CarMovement turns it.
    static void Car(string name, float x, float z, float rot, float maxSpeed)
    {
        var car = Obj(name, x, 0.5439224f, z);
        // The heading turns about y, then a turn of 270 degrees about x points the model's -y
        // along the heading. The bumper at local y -2.25 and the front wheel point at -1.2
        // therefore lie ahead.
        car.transform.rotation = Quaternion.Euler(0, rot, 0) * Quaternion.AxisAngle(Vector3.right, 1.5f * Mathf.PI);
        car.tag = "car";
        car.AddComponent<Renderer>();
        // Centred, not raised: the box's 3.5 runs along the car's length, which is its local y.
        Box(car, new Vector3(1.5f, 3.5f, 1), false).center = Vector3.zero;
        var movement = car.AddComponent<CarMovement>();
        movement.maxSpeed = maxSpeed;
        movement.pinturas = new[] { new Material { name = "red paint" }, new Material { name = "blue paint" } };
        Obj("contact_shadow", x, z, car);
        var bumper = Obj("parachoques", x, z, car);
        bumper.transform.localPosition = new Vector3(0, -2.25f, 0);
        Box(bumper, new Vector3(1.5f, 1, 1), true).center = Vector3.zero;
        bumper.AddComponent<Parachoques>();
        Wheel<CarWheelsMove>(car, "TrainPointDel", new Vector3(0, -1.2f, 0)).tipo_rueda = 0;
        Wheel<CarWheelsMove>(car, "TrainPointTras", new Vector3(0, 1.2f, 0)).tipo_rueda = 1;
    }
}

// Stands for an era's intro and final films, which are engine scenes: it shows the scene's name and goes on after 3 s or a click.
public class Cutscene : MonoBehaviour
{
    public bool final;
    float start;

    /// <summary>
    /// Real time, so the 3 s do not depend on the game's time scale.
    /// </summary>
    void Start() { start = Time.realtimeSinceStartup; }

    void OnGUI()
    {
        var style = new GUIStyle();
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height), Application.loadedLevelName, style);
        // The button covers the whole screen, so a click anywhere moves on.
        if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height), "", style) || Time.realtimeSinceStartup - start > 3)
        {
            if (final) MainMenu.loadNextLevel();
            else MainMenu.loadLevel();
        }
    }
}
