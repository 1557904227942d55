// The host's part: builds the scenes, loads "Start" and plays typed commands.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each scene build replaces this Material, and the tests read its texture offsets through this
    /// field.
    /// </summary>
    internal static Material background;

    public static void Main()
    {
        Console.WriteLine(Open());
        // The loop ends when ReadLine gives null at the end of input. Each line prints the screen
        // after its frames.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Run(line));
        }
    }

    public static string Open()
    {
        SceneManager.builders["Start"] = BuildStart;
        SceneManager.builders["Game"] = BuildGame;
        SceneManager.LoadScene("Start");
        // LoadScene only records the name, so this first frame is the one that builds the Start
        // scene.
        return Run("wait 1");
    }

    public static string Run(string line)
    {
        // The two appended spaces guarantee at least three words, so w[1] and w[2] exist. "wait"
        // splits into "wait", "", "", and an empty or non-numeric word parses to 0.
        string[] w = (line + "  ").Split(' ');
        float.TryParse(w[1], out float x);
        float.TryParse(w[2], out float y);
        // Only enabled buttons on objects active in the hierarchy are found, so buttons on hidden
        // pages cannot be pressed.
        Button button = Engine.Active<Button>().FirstOrDefault(b => b.enabled && b.gameObject.name == w[1]);
        switch (w[0])
        {
            case "click":
                Input.mousePosition = new Vector3(x, y);
                Input.mouseDown = true;
                break;
            case "touch":
                Input.touches.Add(new Touch(TouchPhase.Began, new Vector2(x, y)));
                break;
            case "axis":
                Input.axis = x;
                break;
            // When no button matches, the guard fails and control falls to default, which returns
            // the help text without running a frame.
            case "press" when button != null:
                button.onClick();
                break;
            case "wait":
                break;
            default:
                return "commands: click X Y, touch X Y, axis V, wait N, press NAME";
        }
        // A wait runs x frames rounded up, with at least one: "wait 0" runs 1 and "wait 2.5" runs
        // 3. Every other command runs one frame, and Engine.Frame then clears the input set above.
        for (int i = 0; i < (w[0] == "wait" ? Math.Max(x, 1) : 1); i++)
        {
            Engine.Frame();
        }
        string screen = "scene " + SceneManager.GetActiveScene().name;
        foreach (Text t in Engine.Active<Text>().Where(t => t.enabled))
        {
            // A colour is printed only when it is not white, for example a muted Music label.
            screen += "\n[" + t.text + "] " + (t.color == Color.white ? "" : t.color);
        }
        // The player block appears only where a Player object exists, which is the Game scene.
        Transform me = Find("Player")?.transform;
        if (me != null)
        {
            screen += "\nplayer " + me.position + ", hook line " + me.GetComponent<LineRenderer>().enabled + ", camera " + Camera.main.transform.position;
            foreach (Transform level in Find("WorldGen").transform.children)
            {
                // Each WorldGen child is listed as a level at its y, followed by its platforms by
                // name and x to one decimal.
                screen += "\nlevel " + level.position.y + ": " + string.Join(", ", level.children.Select(p => p.gameObject.name + " " + p.position.x.ToString("0.0")));
            }
        }
        return screen + "\n";
    }

    /// <summary>
    /// Returns the first match in creation order, active or not, or null.
    /// </summary>
    public static GameObject Find(string name) => GameObject.all.FirstOrDefault(o => o.name == name);

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject o = new GameObject(name) { activeSelf = active };
        o.transform.parent = parent?.transform;
        return o;
    }

    // Sets the serialized fields, as the scene file would.
    static T Add<T>(GameObject o, object fields = null) where T : Component, new()
    {
        T c = o.AddComponent<T>();
        // Each property of the anonymous object must name a field of T, public or not, and hold an
        // assignable value. A null fields object leaves the component's defaults.
        foreach (PropertyInfo field in fields?.GetType().GetProperties() ?? new PropertyInfo[0])
        {
            typeof(T).GetField(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, field.GetValue(fields));
        }
        return c;
    }

    static Text AddButton(string name, GameObject parent, Action click)
    {
        GameObject o = Make(name, parent);
        o.AddComponent<Button>().onClick = click;
        // The label repeats the object name that Run's press command looks up.
        return Add<Text>(o, new { text = name });
    }

    static GameObject Platform(string name, GameObject parent)
    {
        GameObject p = Make(name, parent);
        p.AddComponent<SpriteRenderer>();
        // The box is centred on the object, so the spawn platform at the origin spans y -0.5 to
        // 0.5.
        Add<BoxCollider2D>(p, new { size = new Vector2(4, 1) });
        // Only a platform named "fader" gets isFader true.
        Add<Object>(p, new { isFader = name == "fader" });
        return p;
    }

    public static void BuildStart()
    {
        background = new Material();
        // The SettingsPage and HelpPage start inactive, so at first only MainPage's buttons can be
        // pressed.
        GameObject ui = Make("UI"), main = Make("MainPage", ui), settings = Make("SettingsPage", ui, false), help = Make("HelpPage", ui, false);
        // The lambdas read UI.main when pressed, not when the scene is built.
        AddButton("Play", main, () => UI.main.Play());
        AddButton("Settings", main, () => UI.main.LoadPage(2));
        AddButton("Help", main, () => UI.main.LoadPage(3));
        Text music = AddButton("Music", settings, () => UI.main.MuteMusic());
        AddButton("Back", settings, () => UI.main.LoadPage(1));
        AddButton("Back", help, () => UI.main.LoadPage(1));
        // The property names become the UI fields that get set, so the locals are named to match
        // them.
        Add<UI>(ui, new { musicButton = music, background, music = ui.AddComponent<AudioSource>(), mains = main, settings, help });
    }

    public static void BuildGame()
    {
        background = new Material();
        // The UI first, so that the player's background offset is set last.
        GameObject ui = Make("UI"), death = Make("DeathScreen", ui), prefabs = Make("Prefabs", null, false);
        Text info = Add<Text>(Make("Info", death));
        GameObject restart = AddButton("Restart", death, () => UI.main.Restart()).gameObject, home = AddButton("Home", death, () => UI.main.Home()).gameObject;
        Add<UI>(ui, new { deathScreen = death, heightDisplay = Add<Text>(Make("Height", ui)), info, background, music = ui.AddComponent<AudioSource>() });
        Add<Ads>(Make("Ads"), new { restart, home });
        GameObject spawn = Platform("spawn", null), player = Make("Player"), camera = Make("Main Camera");
        // The player's 1 × 2 box then spans y 0.5 to 2.5, resting exactly on the spawn box's top.
        player.transform.position = new Vector3(0, 1.5f);
        Add<BoxCollider2D>(player, new { size = new Vector2(1, 2) });
        player.AddComponent<SpriteRenderer>();
        Add<Player>(player, new { line = player.AddComponent<LineRenderer>(), rb = player.AddComponent<Rigidbody2D>(), hookPos = Make("Hook", player).transform,
            deathFX = Make("DeathFX", prefabs), background, fireDistance = 20f });
        // This tag is what Camera.main looks for.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Add<CameraFollow>(camera, new { player = player.transform, offset = new Vector3(0, 0, -10), lerpRate = 5f });
        GameObject danger = Platform("danger", prefabs);
        danger.tag = "Danger";
        Add<WorldGen>(Make("WorldGen"), new { platforms = new[] { Platform("plain", prefabs), Platform("fader", prefabs), danger }, spawnPlatform = spawn, player = player.transform, maxlength = 10 });
    }
}
