// The example host: lays out each scene as the game's scenes join the scripts, and plays a player's
// commands from standard input, a frame after each (see README.md).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using PixelCrushers.DialogueSystem;
using UMA;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The first argument names the starting scene, and Splash is used when there is none. After that,
// each line of standard input is one command until ReadLine returns null at the end of input.
Host.Start(args.Length > 0 ? args[0] : "Splash");
string line;
while ((line = Console.ReadLine()) != null) Host.Run(line);

public static class Host
{
    /// <summary>
    /// Each played frame adds this many seconds of game time. "wait" plays one frame per quarter
    /// second, and every other command ends with one frame.
    /// </summary>
    public const float FrameLength = 0.25f;

    /// <summary>Starts a new game at that scene: no Lua variables, no axes held; plays its first frame.</summary>
    public static void Start(string scene)
    {
        // The build order lets a scene load by number, so index 2 is Level1, as "LoadLevelByNumber
        // 2" in the tests expects. The layout must be set before LoadScene, because LoadScene
        // calls it at once.
        SceneManager.buildOrder = new[] { "Splash", "Menu", "Level1" };
        SceneManager.layout = Lay;
        // Replacing the Variable table drops every Lua variable that an earlier game set.
        // Functions registered as other globals stay in place.
        Lua.Run("Variable = {}");
        // Clearing the axes makes any axis held by an earlier "axis" command read 0 again.
        Input.axes.Clear();
        SceneManager.LoadScene(scene);
        // This first frame runs the Start of each behaviour the layout just added, before the
        // screen line is printed.
        Engine.PlayFrame(FrameLength);
        Console.WriteLine(Screen());
    }

    public static void Run(string line)
    {
        // The line splits at the first space only, so in "send CorruptionManager GainCorruption 3"
        // the rest is "CorruptionManager GainCorruption 3". A blank line gives an empty first
        // word, and case "" returns without playing a frame.
        var words = line.Trim().Split(' ', 2);
        var rest = words.Length > 1 ? words[1] : "";
        try
        {
            switch (words[0])
            {
                case "": return;
                case "wait":
                    // Frames play while t is below the seconds given. "wait 1" plays 4 frames (t =
                    // 0, 0.25, 0.5, 0.75), and "wait 1.1" plays 5. The return skips the extra
                    // frame that the other commands get.
                    for (float t = 0; t < float.Parse(rest); t += FrameLength) Engine.PlayFrame(FrameLength);
                    Console.WriteLine(Screen());
                    return;
                case "enter":
                    var entered = Find(rest);
                    // The target gets OnTriggerEnter with the Player's Collider, as if the player
                    // walked in. DontRequireReceiver keeps objects with no handler silent. Any
                    // prompt the scripts set on the target's Usable is then printed.
                    entered.SendMessage("OnTriggerEnter", Find("Player").GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
                    var prompt = entered.GetComponent<Usable>()?.overrideUseMessage;
                    if (prompt != null) Console.WriteLine(prompt);
                    break;
                case "send":
                    var parts = rest.Split(' ', 3);
                    // "send Memory1 OnUse" passes null. "send CorruptionManager GainCorruption 3"
                    // passes the string "3", which MonoBehaviour.Call converts to the parameter's
                    // type. The default RequireReceiver prints a line when nothing handles the
                    // message.
                    Find(parts[0]).SendMessage(parts[1], parts.Length > 2 ? parts[2] : null);
                    break;
                case "axis":
                    parts = rest.Split(' ');
                    // A missing value gives an index error. It is caught below and its message
                    // printed, and the frame still plays.
                    Input.axes[parts[0]] = float.Parse(parts[1]);
                    break;
                case "lua": Lua.Run(rest); break;
                case "show": Show(Find(rest)); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e)
        {
            // Reflection wraps an exception thrown by a script in a TargetInvocationException, and
            // GetBaseException gives the inner one. Any failure prints only a message, and the
            // frame and screen still follow.
            Console.WriteLine(e.GetBaseException().Message);
        }
        // After every command except a blank line or wait, one frame lets Updates and due Invokes
        // react before the screen is printed.
        Engine.PlayFrame(FrameLength);
        Console.WriteLine(Screen());
    }

    /// <summary>
    /// GameObject.Find returns null, so this throws instead, and Run prints "no object X".
    /// </summary>
    static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no object " + name);

    /// <summary>The scene, corruption text, happiness and metre colour, Alert and the conversation last started.</summary>
    static string Screen()
    {
        // Outside Level1 these objects do not exist. The null-conditional then leaves that part
        // blank instead of throwing.
        var corruption = GameObject.Find("CorruptionText")?.GetComponent<Text>().text;
        var happiness = GameObject.Find("HappinessManager")?.GetComponent<HappinessController>();
        var metre = GameObject.Find("HappinessMetre")?.GetComponent<Image>().color;
        return $"[{SceneManager.GetActiveScene().name}] corruption: {corruption} | happiness: {happiness?.happiness_level} {metre}" +
            $" | Alert: {DialogueLua.GetVariable("Alert").AsString} | conversation: {DialogueManager.lastConversationStarted}";
    }

    static void Show(GameObject go)
    {
        Console.WriteLine($"{go.name} (tag {go.tag}, parent {go.transform.parent?.gameObject.name})");
        foreach (var c in go.transform.GetComponents<Component>())
        {
            // Only public instance fields and properties declared by the component's own class are
            // listed, and other members map to a null name and are dropped. Collections other than
            // strings are joined with commas, so Animator triggers holding "Corrupt" show as
            // triggers=Corrupt.
            var members = c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Select(m => m is FieldInfo f ? (m.Name, f.GetValue(c)) : m is PropertyInfo p ? (m.Name, p.GetValue(c)) : (null, null))
                .Where(m => m.Name != null)
                .Select(m => $"{m.Name}={(m.Item2 is IEnumerable e && !(m.Item2 is string) ? string.Join(",", e.Cast<object>()) : m.Item2)}");
            Console.WriteLine($"  {c.GetType().Name}: {string.Join(", ", members)}");
        }
    }

    static T Add<T>(string name, Action<T> set = null) where T : Component, new()
    {
        // An object already live under that name is reused, so several Adds gather components on
        // one object, as on Barrier. The setter runs after AddComponent has called Awake and
        // OnEnable, but before Start, which waits for the next frame.
        var component = (GameObject.Find(name) ?? new GameObject(name)).AddComponent<T>();
        set?.Invoke(component);
        return component;
    }

    static void Lay(string scene)
    {
        // SceneManager.LoadScene calls this after removing every live object.
        switch (scene)
        {
            case "Splash":
                Add<Splashscreen>("Splash", s => { s.splash_duration = 3; s.forward_level = "Menu"; });
                break;
            case "Menu":
                Add<LevelLoader>("Menu");
                break;
            case "Level1":
                Add<UMAGeneratorBase>("UMAGenerator");
                Add<SlotLibrary>("SlotLibrary");
                Add<OverlayLibrary>("OverlayLibrary");
                Add<RaceLibrary>("RaceLibrary");
                // The Text is created inside the setter, so CorruptionText exists and is linked
                // before the first frame runs the controller's Start.
                Add<corruption_controller>("CorruptionManager", c => c.corruption_gui = Add<Text>("CorruptionText").gameObject);
                Add<HappinessController>("HappinessManager", h =>
                {
                    h.happiness_metre = Add<Image>("HappinessMetre").gameObject;
                    // The level starts at 50, so in the tests IncreaseHappiness 25 gives 75.
                    h.happiness_level = 50;
                });
                // "enter" passes this Collider to the object the player walks into.
                Add<Collider>("Player").transform.localPosition = new Vector3(0, 0, -5);
                Add<UMA_maker_1>("Player", m =>
                {
                    m.generateOnStart = true;
                    m.avatarName = "Jessica";
                    m.animController = new RuntimeAnimatorController { name = "PlayerController" };
                    m.uma_shader = new Shader { name = "Toon" };
                    m.swap_shader = true;
                });
                // Memory1 costs 0 and is worth 5. Memory2 costs 3 and is worth 2, so it needs
                // corruption from elsewhere first.
                Memory("Memory1", 0, 5);
                Memory("Memory2", 3, 2);
                Add<Collider>("Barrier");
                Add<Usable>("Barrier");
                Add<dispell_on_use>("Barrier", d =>
                {
                    d.dispel_cost = 4;
                    d.alert_on_dispell = "The barrier gives way";
                    d.startRestoration = true;
                });
                Add<Collider>("Door");
                Add<Animator>("Door");
                Add<StartAnimation>("Door");
                Add<MeasureWalking>("Treatment", w => { w.walk_target = 10; w.nextLevel = "Menu"; });
                Add<Collider>("Treatment");
                // Treatment gets two Colliders. collider_to_disable 1 picks the second, counting
                // from 0, which the test sees as enabled flags true, false.
                Add<Collider>("Treatment");
                Add<disable_n_collider>("Treatment", d => d.collider_to_disable = 1);
                Add<Usable>("Exit");
                Add<End_level>("Exit", e => e.nextLevel = "Menu");
                break;
            default:
                // An unknown name lays out nothing, but the active scene still takes that name.
                Console.WriteLine("no scene " + scene);
                break;
        }
    }

    static void Memory(string name, int cost, int worth)
    {
        Add<Collider>(name);
        Add<Usable>(name);
        Add<Corrupt_on_select>(name, m => { m.corruption_cost = cost; m.corruption_worth = worth; m.happiness_damage = 10; });
        Add<change_colour_on_select>(name, c =>
        {
            c.corrupt_colour = new Color(0.5f, 0, 0.5f);
            c.uncorrupt_colour = Color.yellow;
            // The flames are added to the memory's own object and start in the uncorrupted yellow.
            c.flames = Add<ParticleSystem>(name, f => f.startColor = Color.yellow);
        });
    }
}
