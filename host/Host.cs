// The host: plays Unity's part for the game's scripts. It builds each scene in code, as Unity would load its
// scene file, runs the frames and takes typed commands. Audio clips are blank placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Set by the Application.quitting handler that Start registers, so a script calling
    /// Application.Quit ends Main's loop and makes Do skip its frames; tests reset it before each
    /// Start.
    /// </summary>
    public static bool quit;

    public static void Main()
    {
        Start();
        Console.Write(Screen());
        string line;
        // The loop also ends when input runs out (ReadLine gives null) or a line reads quit, with
        // or without spaces around it.
        while (!quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(Do(line));
        }
    }

    public static void Start()
    {
        SceneManager.builders["Menu"] = BuildMenu;
        SceneManager.builders["Menu1"] = BuildMenu1;
        // The argument names the Menu method that the level's NextButton calls; the tests expect
        // Level1 to lead to Level3 and Level3 to Level2, which gets no NextButton listener.
        SceneManager.builders["Level1"] = () => BuildLevel<Player>("LoadLeve3");
        SceneManager.builders["Level3"] = () => BuildLevel<Player3>("LoadLeve2");
        SceneManager.builders["Level2"] = () => BuildLevel<Player2>(null);
        Application.quitting += () => quit = true;
        // LoadScene only records the name: the first frame below builds the menu and sends Awake,
        // the next sends Start, and the rest let the scripts settle before the first screen.
        SceneManager.LoadScene("Menu");
        Engine.Run(0.5f);
    }

    // Runs one command, then half a second of frames, and returns what it said and the screen.
    public static string Do(string line)
    {
        // With at most two pieces, everything after the first space is the argument; the jump time
        // is parsed with the invariant culture, so 0.5 means half a second in any locale.
        var words = line.Trim().Split(' ', 2);
        var said = words[0] switch
        {
            "click" => Click(words[1]),
            "jump" => Jump(float.Parse(words[1], CultureInfo.InvariantCulture)),
            _ => "commands: click NAME, jump SECONDS, quit\n"
        };
        // After a quit no frames run and no screen is added, so the last output is only the
        // command's message.
        if (quit)
        {
            return said;
        }
        Engine.Run(0.5f);
        return said + Screen();
    }

    static string Click(string name)
    {
        // Both lookups see only active objects, so a hidden button is reported as missing; when a
        // toggle and a button share a name, the toggle wins.
        var toggle = Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.gameObject.name == name);
        var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name);
        if (toggle != null)
        {
            toggle.isOn = !toggle.isOn;
        }
        else if (button == null)
        {
            return "no button " + name + " on screen\n";
        }
        else if (!button.interactable)
        {
            return name + " is locked\n";
        }
        else
        {
            // onClick.Invoke itself ignores interactable, so the check above is what keeps a
            // locked button from running.
            button.onClick.Invoke();
        }
        return "";
    }

    // Presses the mouse, holds it, releases it, and runs frames until the player rests again (at most 3 s).
    static string Jump(float seconds)
    {
        // Engine.Frame turns this flag into GetMouseButtonDown on the first held frame; the one
        // frame after release gives GetMouseButtonUp. Example: jump 0.3 holds for 30 frames.
        Input.mouseHeld = true;
        Engine.Run(seconds);
        Input.mouseHeld = false;
        Engine.Frame();
        var player = Object.FindObjectsOfType<Rigidbody>().FirstOrDefault();
        // 3 / 0.01 allows at most 300 frames; IsSleeping turns true only when a script calls
        // Sleep, so otherwise all 300 run, and none run when no Rigidbody is active.
        for (int i = 0; player != null && !player.IsSleeping() && i < 3 / Engine.FrameTime; i++)
        {
            Engine.Frame();
        }
        return "";
    }

    public static string Screen()
    {
        var screen = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
        foreach (var o in Object.FindObjectsOfType<GameObject>())
        {
            var (text, button, toggle, source) = (o.GetComponent<Text>(), o.GetComponent<Button>(), o.GetComponent<Toggle>(), o.GetComponent<AudioSource>());
            if (text != null) screen.AppendLine("text " + o.name + ": " + text.text);
            if (button != null) screen.AppendLine("button " + o.name + (button.interactable ? "" : " (locked)"));
            if (o.GetComponent<Image>() != null) screen.AppendLine("image " + o.name);
            if (toggle != null) screen.AppendLine("toggle " + o.name + ": " + (toggle.isOn ? "on" : "off"));
            if (source != null && o.name == "bgm") screen.AppendLine("bgm: " + (source.enabled ? "enabled" : "disabled"));
            if (o.GetComponent<Rigidbody>() != null) screen.AppendLine("player at " + o.transform.position);
            // Platforms are found by tag, so spawned clones, which keep the tag, are listed, but
            // the template under the inactive holder is not.
            if (o.tag == "Stage") screen.AppendLine("platform at " + o.transform.position + " size " + o.transform.lossyScale);
        }
        return screen.ToString();
    }

    static GameObject Make(string name, bool active = true, GameObject parent = null)
    {
        var o = new GameObject(name);
        o.SetActive(active);
        o.transform.SetParent(parent?.transform);
        return o;
    }

    static T Make<T>(string name, bool active = true, GameObject parent = null) where T : Component
    {
        return Make(name, active, parent).AddComponent<T>();
    }

    static Button Button(string name, UnityAction onClick, GameObject parent = null)
    {
        var button = Make<Button>(name, true, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Object names match the Menu fields they fill; Tips starts inactive, so it stays off screen
    /// until a script activates it.
    /// </summary>
    static void BuildMenu()
    {
        var menu = Make<Menu>("Menu");
        Button("start", menu.LoadMenu1);
        menu.image = Make<Image>("image");
        menu.continueGame = Button("continueGame", menu.ContinueClick);
        menu.newGame = Button("newGame", menu.NewGameClick);
        menu.Tips = Make<Text>("Tips", false);
        var settings = Make<PlayerSettings>("PlayerSettings");
        var toggle = Make<Toggle>("music");
        // The listener drops the new value and calls ToggleMusic on every change.
        toggle.onValueChanged.AddListener(on => settings.ToggleMusic());
        // These fields are filled before the loading frame sends Awake, so the scripts already see
        // them in Awake.
        Set(settings, "toggle", toggle);
        Set(settings, "myAudio", Make<AudioSource>("bgm"));
        // The exit button gets no listener here; it reaches the ExitGame script only through its
        // bt field.
        Make<ExitGame>("ExitGame").bt = Make<Button>("exit");
    }

    static void BuildMenu1()
    {
        var menu = Make<Menu>("Menu");
        var panel = Make("levelSelectPanel");
        // The buttons sit under the panel so LockLevel can reach them through levelSelectPanel;
        // level2 calls LoadLeve3, which the tests expect to open the Level3 scene, and level3
        // calls LoadLeve2.
        Button("level1", menu.LoadLevel, panel);
        Button("level2", menu.LoadLeve3, panel);
        Button("level3", menu.LoadLeve2, panel);
        Button("back", menu.LoadMenu);
        Make<LockLevel>("LockLevel").levelSelectPanel = panel;
    }

    /// <summary>
    /// The position is a world one, converted to local when a parent is given; the collider is a
    /// unit box stretched by the scale.
    /// </summary>
    static GameObject Box(string name, Vector3 position, Vector3 scale, GameObject parent = null)
    {
        var box = Make(name, true, parent);
        box.transform.position = position;
        box.transform.localScale = scale;
        box.AddComponent<BoxCollider>();
        return box;
    }

    static GameObject Platform(string name, GameObject parent)
    {
        // A platform 1 wide, 0.5 high and 1 deep, centred at the origin, so its top is at y 0.25;
        // RolesPos sits at its centre.
        var platform = Box(name, Vector3.zero, new Vector3(1, 0.5f, 1), parent);
        platform.tag = "Stage";
        Make("RolesPos", true, platform);
        return platform;
    }

    // One builder for the three levels; objects are named like the fields they fill.
    static void BuildLevel<T>(string next) where T : MonoBehaviour
    {
        var menu = Make<Menu>("Menu");
        var camera = Make<Camera>("Main Camera");
        camera.gameObject.tag = "MainCamera";
        camera.transform.position = new Vector3(-3, 4, -5);
        // Its top at y -0.75 catches a jump that misses every platform.
        Box("ground", new Vector3(0, -1, 0), new Vector3(100, 0.5f, 100));
        var stage = Platform("Stage", null);
        // The prefab's holder is inactive, so the prefab stays out of the scene; its clones enter it.
        var template = Platform("BoxTemplate", Make("Prefabs", false));
        template.AddComponent<Renderer>();
        // Height 0.5 centred at y 0.5 puts the player's bottom at 0.25, exactly on the stage's
        // top.
        var player = Box("Player", new Vector3(0, 0.5f, 0), new Vector3(0.3f, 0.5f, 0.3f));
        var objects = new Dictionary<string, object>
        {
            ["Stage"] = stage,
            ["BoxTemplates"] = new[] { template },
            ["Rig"] = player.AddComponent<Rigidbody>(),
            ["audioSource"] = player.AddComponent<AudioSource>(),
            ["Head"] = Make("Head", true, player).transform,
            ["Body"] = Make("Body", true, player).transform,
            ["Particle"] = Make("Particle", false, player),
            ["GameOver"] = Make("GameOver", false),
        };
        var script = player.AddComponent<T>();
        // GetFields lists only public fields, so private ones get nothing from this loop.
        foreach (var field in typeof(T).GetFields())
        {
            if (field.FieldType == typeof(AudioClip))
            {
                objects[field.Name] = new AudioClip(field.Name);
            }
            else if (field.FieldType.IsSubclassOf(typeof(Behaviour)) && !objects.ContainsKey(field.Name))
            {
                objects[field.Name] = Make(field.Name, field.Name is "ScoreText" or "returnButton").AddComponent(field.FieldType);
            }
            if (objects.TryGetValue(field.Name, out var value))
            {
                field.SetValue(script, value);
            }
        }
        ((Text)objects["ScoreText"]).text = "得分：0/100";
        void On(string button, UnityAction onClick) => ((Button)objects[button]).onClick.AddListener(onClick);
        UnityAction Call(object target, string method) => (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method);
        On("returnButton", Call(script, "ReturnClick"));
        On("contiButton", Call(script, "ContinueClick"));
        On("newButton", Call(script, "NewButtonClick"));
        On("SaveBack", menu.LoadMenu);
        On("Back", menu.LoadMenu1);
        On("Back2", menu.LoadMenu1);
        // Read while the scene loads, when the active name is already this level's, so
        // RestartButton2 reloads the same level.
        var scene = SceneManager.GetActiveScene().name;
        On("RestartButton2", () => SceneManager.LoadScene(scene));
        if (next != null)
        {
            On("NextButton", Call(menu, next));
        }
    }
}
