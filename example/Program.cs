// The engine's part, on the stubs/ stand-in: builds each scene's objects in code, runs the frames and feeds
// the input that standard input names, one line a frame (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PathCreation;
using Rewired;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds each scene in code, then drives the game from standard input. Start registers one builder
/// callback for each scene index and loads the first one. Main passes each input line to Run, which
/// applies key presses, trigger messages and Rewired buttons or axes, advances Engine frames and
/// can print every object's state. The scene builders make objects with Obj and components with
/// Add, which writes serialized fields by reflection. LevelSong is a single static clip, so both
/// level builders hand the same instance to their LevelManager.
/// </summary>
public static class Program
{
    // One asset shared by both levels, as in the project: the song carries on from one level to the next.
    private static readonly AudioClip LevelSong = Clip("LevelSong", 60);

    public static void Main()
    {
        // Scenes are registered and the first one is loaded before any input is read, so the first
        // line already acts on the main menu.
        Start();
        for (string line; (line = Console.ReadLine()) != null;)
            Run(line);
    }

    public static void Start()
    {
        // Clearing first lets Start be called again without doubling the list. A scene's position
        // in the list is its index, so MainMenu is 0, and Level1 and Level2 are 1 and 2, both
        // built by LevelScene.
        Engine.Scenes.Clear();
        Engine.Scenes.Add(("MainMenu", MainMenuScene));
        Engine.Scenes.Add(("scenes/Level1", LevelScene));
        Engine.Scenes.Add(("scenes/Level2", LevelScene));
        Engine.Scenes.Add(("Scenes/Credits", () => Add<Credits>(Obj("Credits"))));
        Engine.Scenes.Add(("scenes/GameOver", () => Add<GameOverSequence>(Obj("GameOver"), ("_gameOverClip", Clip("GameOverClip", 5)))));
        Engine.Scenes.Add(("scenes/Endgame", () => Add<Endgame>(Obj("Endgame"), ("_ThankYouForPlayingSong", Clip("ThankYouForPlaying", 60)))));
        Engine.Load(0);
    }

    public static void Run(string line)
    {
        // An optional count before the first '*' repeats the whole line, so "3*key Space" applies
        // the key and runs one frame three times. A count that is not an integer makes int.Parse
        // throw.
        var repeat = line.Split('*', 2);
        for (int n = repeat.Length == 2 ? int.Parse(repeat[0]) : 1; n > 0; n--)
        {
            var items = repeat[^1].Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            // A line made only of "show" items prints without advancing time. Any other line, an
            // empty one included, runs one frame.
            int frames = items.Length > 0 && items.All(i => i == "show") ? 0 : 1;
            bool show = false;
            foreach (var item in items)
            {
                var words = item.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                switch (words[0])
                {
                    case "key": Input.Press(Enum.Parse<KeyCode>(words[1])); break;
                    case "enter": Trigger(Find(words[1]), Find(words[2]), "OnTriggerEnter"); break;
                    case "exit": Trigger(Find(words[1]), Find(words[2]), "OnTriggerExit"); break;
                    // A wait replaces the single default frame instead of adding to it, and the
                    // last wait on a line wins. With a deltaTime of 0.02, "wait 0.5" gives 25
                    // frames and "wait 0" gives none.
                    case "wait": frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime); break;
                    case "show": show = true; break;
                    case "p1":
                    case "p2":
                        var player = ReInput.players.GetPlayer(words[0] == "p1" ? 0 : 1);
                        // A trailing number makes the item an axis named by the words in between,
                        // so "p1 Move Horizontal -1" sets "Move Horizontal" to -1. Otherwise every
                        // word after the player forms one button name, as in "p2 Grab".
                        if (float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                            player.axes[string.Join(" ", words[1..^1])] = value;
                        else
                            player.buttons.Add(string.Join(" ", words[1..]));
                        break;
                    default: Console.WriteLine($"? {item}"); break;
                }
            }
            // Every item on the line is applied before any frame runs, so all of them are seen
            // together in the first frame.
            for (; frames > 0; frames--)
                Engine.Frame();
            // Show runs after the frames, so it prints the state they produced.
            if (show)
                Show();
        }
    }

    // The physics engine's part: both colliders are told.
    private static void Trigger(GameObject trigger, GameObject other, string message)
    {
        Collider triggerCollider = trigger?.GetComponent<Collider>(), otherCollider = other?.GetComponent<Collider>();
        // Unity objects compare false when missing or destroyed. A name that finds nothing, or an
        // object without a collider, therefore makes the item do nothing.
        if (!triggerCollider || !otherCollider)
            return;
        trigger.SendMessage(message, otherCollider);
        other.SendMessage(message, triggerCollider);
    }

    // "p1" is player 1's central sphere, "p1.hand0" its first hand; any other name is a scene object's.
    private static GameObject Find(string name)
    {
        // Without a PlayerController, or before its players exist, the whole name goes to
        // GameObject.Find unchanged, so "p1" then looks for an object literally named p1.
        var controller = Object.FindObjectOfType<PlayerController>();
        // "p1.hand1" splits into "p1" and "1" and picks ManineTriggers[1]. A plain "p1" gives one
        // part and picks the child holding a Rigidbody, which PlayerPrefab puts only on the
        // sphere.
        var parts = name.Split(".hand");
        var player = parts[0] == "p1" ? controller?.Player1 : parts[0] == "p2" ? controller?.Player2 : null;
        if (player == null)
            return GameObject.Find(name);
        return parts.Length > 1 ? player.ManineTriggers[int.Parse(parts[1])].gameObject : player.GetComponentInChildren<Rigidbody>().gameObject;
    }

    private static void Show()
    {
        foreach (var go in Engine.Objects)
        {
            // Only MonoBehaviours from the assembly that declares Player are listed, and from them
            // only public instance fields and properties declared in that assembly, so engine and
            // stub members stay out of the dump.
            var values = go.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == typeof(Player).Assembly).Select(c =>
                c.GetType().Name + ": " + string.Join(" ", c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => m.DeclaringType.Assembly == typeof(Player).Assembly && (m is FieldInfo || m is PropertyInfo))
                    .Select(m => $"{m.Name}={Format(m is FieldInfo f ? f.GetValue(c) : ((PropertyInfo)m).GetValue(c))}")));
            Console.WriteLine($"  {go.name} {go.transform.position} scale {go.transform.localScale} {string.Join(" ", values)}");
        }
    }

    /// <summary>
    /// String is matched before IEnumerable so text is not printed as a list of characters. A
    /// destroyed Unity object prints null, and collections recurse, so a list of Manina prints as
    /// [Hand0,Hand1]. IFormattable values use the invariant culture, so decimals print with a dot.
    /// </summary>
    private static string Format(object value) => value switch
    {
        null => "null",
        Object o => o ? o.name : "null",
        string s => s,
        IEnumerable e => "[" + string.Join(",", e.Cast<object>().Select(Format)) + "]",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString()
    };

    private static void MainMenuScene()
    {
        Audio();
        Add<MainMenu>(Obj("MainMenu"));
        Add<IntroSequence>(Obj("IntroSequence"), ("IntroFX", Clip("IntroFX", 3)), ("Intro", Clip("Intro", 30)));
        Add<ObjectShake>(Obj("Title", null, 0, 3), ("speed", 2f), ("amount", 0.1f));
    }

    private static void LevelScene()
    {
        Audio();
        var gameManager = Add<GameManager>(Obj("GameManager"), ("LevelListNames", new List<string> { "Level1", "Level2" }),
            ("GameOverSceneName", "GameOver"), ("WinSceneName", "Endgame"));
        Add<PlayerController>(Obj("PlayerController"));
        var path = Obj("Path");
        // i * 2 - 3 spaces the four points at x = -3, -1, 1 and 3 under Path.
        for (int i = 0; i < 4; i++)
        {
            var point = Obj("Point" + i, path, i * 2 - 3, 0);
            Add<SphereCollider>(point);
            Add<SpawnedCollider>(point);
        }
        var fumetto = Obj("Fumetto");
        fumetto.isPrefab = true;
        Add<Fumetto>(fumetto, ("PercentageLabel", Add<TextMeshProUGUI>(Obj("Label", fumetto))));
        var wound = Obj("Wound");
        Add<Fumetto>(wound);
        var grabPoint = Obj("GrabPoint", null, 0, 4);
        grabPoint.tag = "Afferrabile";
        Add<SphereCollider>(grabPoint);
        var icon = Obj("Icon");
        icon.isPrefab = true;
        // MinPercentage and NumPupetti are boxed ints. Because Add sets fields by reflection, each
        // value's type must fit its field or SetValue throws.
        Add<LevelManager>(Obj("LevelManager"),
            ("AllWounds", new List<SplineArea> { Add<SplineArea>(wound, ("_fumettoPrefab", fumetto), ("_pathCreator", Add<PathCreator>(path))) }),
            ("_playerPrefab", PlayerPrefab("Pupetto1")), ("_player2Prefab", PlayerPrefab("Pupetto2")), ("_gameManager", gameManager),
            ("_iconPanel", Obj("IconPanel")), ("_icon", icon), ("_WoundStartAnimation", Animation("WoundStart")),
            ("_WoundStitchedAnimation", Animation("WoundStitched")), ("_gameoverAnimation", Animation("GameOverAnimation")),
            ("MinPercentage", 50), ("NumPupetti", 3), ("LevelSong", LevelSong),
            ("P1SpawnPoint", Obj("P1SpawnPoint", null, -2, 2).transform), ("P2SpawnPoint", Obj("P2SpawnPoint", null, 2, 2).transform));
    }

    private static GameObject PlayerPrefab(string name)
    {
        var root = Obj(name);
        root.isPrefab = true;
        var sphere = Obj("Sphere", root);
        sphere.tag = "Player";
        Add<SphereCollider>(sphere);
        Add<StretchablePlayer>(sphere);
        var face = Obj("Face", root);
        Add<Renderer>(face);
        var hands = new List<Manina>();
        for (int i = 0; i < 2; i++)
        {
            // i * 2 - 1 places the two hands at x = -1 and 1, one unit above the root.
            var hand = Obj("Hand" + i, root, i * 2 - 1, 1);
            Add<Renderer>(hand);
            Add<SphereCollider>(hand);
            hands.Add(Add<Manina>(hand));
        }
        // The sphere itself receives the Renderer and Rigidbody handed to Player, which is why
        // Find can locate it by its Rigidbody.
        Add<Player>(root, ("ManineTriggers", hands), ("_centralSphereRenderer", Add<Renderer>(sphere)),
            ("_centralSphereTransform", sphere.transform), ("_centralSphereRigidbody", Add<Rigidbody>(sphere)), ("_faceTransform", face.transform),
            ("_faceMaterials", Enumerable.Range(0, 4).Select(i => new Material("Face" + i)).ToList()), ("CentralSphereTorque", new Vector3(0, 0, 10)));
        return root;
    }

    private static GameObject Animation(string name)
    {
        var animation = Obj(name);
        Add<Animator>(animation, ("length", 3f));
        animation.SetActive(false);
        return animation;
    }

    private static void Audio()
    {
        // MainMenuScene and LevelScene both call this, so each time the menu or a level loads, a
        // new AudioController is made with its own two AudioSources on the same object.
        var audio = Obj("AudioController");
        Add<AudioController>(audio, ("isPersistant", true), ("_musicSource", Add<AudioSource>(audio)), ("_effectsSource", Add<AudioSource>(audio)),
            ("_footstepClip", Clip("Footstep", 1)), ("_woundStartClip", Clip("WoundStart", 2)), ("_woundStitchedClip", Clip("WoundStitched", 2)),
            ("_lockClip", Clip("Lock", 1)), ("_grabClip", Clip("Grab", 1)));
    }

    /// <summary>
    /// Clips are mono at 44100 Hz, so 60 seconds gives 2,646,000 samples; the cast drops any
    /// fraction of a sample.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    private static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        // This is set after the parent, so x and y are relative to the parent; with no parent they
        // are world coordinates.
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    // Sets the fields that the scene would hold, private serialized ones too.
    private static T Add<T>(GameObject go, params (string Field, object Value)[] fields) where T : Component
    {
        // GetField searches T itself, so private fields declared in a base class are not found. An
        // unknown name makes GetField return null and SetValue throw.
        var component = go.AddComponent<T>();
        foreach (var (field, value) in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        return component;
    }
}
