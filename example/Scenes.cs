/*
 * Builds every scene in code from the game's own components. Register maps each scene name to a
 * builder in Host.Scenes, which SceneManager.LoadScene runs when the load happens. Level sets up
 * what all levels share: rules, a dialog with one generated line per monolog, the player, ground,
 * camera and fade. It also turns each public parameterless method of the level script into a
 * TriggerBox of the same name, so commands and tests fire story beats by object name. The dialog
 * canvas and event system are made once and kept across loads.
 */
using System.Linq;
using System.Reflection;
using Anima2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What the game's scene files hold, built from its own classes; the monologs are placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Both are set together in CanvasPrefab. _eventSystemPrefab is written nowhere else, which is
    /// why Level calls CanvasPrefab before it reads _eventSystemPrefab.
    /// </summary>
    private static DialogCanvas _canvasPrefab;
    private static EventSystem _eventSystemPrefab;

    public static void Register()
    {
        Host.Scenes["Main"] = MainScene;
        // The second argument sizes the monolog list (11, 14, 22 or 19). Level01 and Level01b
        // share one script and differ only in this flag.
        Host.Scenes["Level01"] = () => Level<Level01>("Level01", 11).isSecondaryFirstLevel = false;
        Host.Scenes["Level01b"] = () => Level<Level01>("Level01b", 11).isSecondaryFirstLevel = true;
        Host.Scenes["Level02"] = Level02Scene;
        Host.Scenes["Level03"] = Level03Scene;
        Host.Scenes["Level04"] = () => Level<Level04>("Level04", 19);
        Host.Scenes["Level04b"] = () => Level<Level04>("Level04b", 19).isSecondaryFinalLevel = true;
        // The Player stands on the Ground from the start; the contact needs the Player awake.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // Main adds no Ground, so the contact is skipped there.
            GameObject ground = GameObject.Find("Ground");
            if (ground != null)
            {
                // The upward normal (0, 1) is the one that grounds the player under normal
                // gravity, as GroundingNormalFollowsGravity checks.
                Host.Collide(GameObject.Find("Player"), ground, new Vector2(0, 1));
            }
        };
    }

    private static void MainScene()
    {
        new GameObject("Menu").AddComponent<LoadLevel>();
        // Host.Set names a field as a string, so each string must be kept in step with the class
        // by hand. With speed 2 the background ends up at x -2 after one second. With 90, the
        // spinner turns 90 degrees in one second.
        Host.Set(new GameObject("Background").AddComponent<Scroll>(), "_speed", 2f);
        Host.Set(new GameObject("Spinner").AddComponent<Rotate>(), "speed", 90f);
        new GameObject("RuleManager").AddComponent<RuleManager>();
    }

    private static void Level02Scene()
    {
        Level02 level = Level<Level02>("Level02", 14);
        // The wall is set through Host.Set while door is assigned directly, matching how each
        // field is declared on Level02.
        Host.Set(level, "_wall", Add<BoxCollider2D>("Wall").gameObject);
        level.door = Add<BoxCollider2D>("Door").gameObject;
        foreach (string side in new[] { "Left", "Right" })
        {
            Rigidbody2D body = Add<Rigidbody2D>(side + "Platform");
            body.isKinematic = true;
            // The left platform starts at (-8, -1) and the right one at (8, -1).
            body.position = new Vector2(side == "Left" ? -8 : 8, -1);
            body.gameObject.AddComponent<BoxCollider2D>();
            Platform platform = body.gameObject.AddComponent<Platform>();
            // There are two waypoints, the start and 4 units above it, so the left platform
            // travels between y -1 and y 3.
            Host.Set(platform, "_positions", new[] { body.position, body.position + new Vector2(0, 4) });
            // The field names are built from the side, e.g. "_leftPlatform" and
            // "_leftPlatformScript".
            Host.Set(level, $"_{side.ToLower()}Platform", body.gameObject);
            Host.Set(level, $"_{side.ToLower()}PlatformScript", platform);
        }
    }

    private static void Level03Scene()
    {
        Level03 level = Level<Level03>("Level03", 22);
        // These methods take a parameter, so Level's automatic triggers skip them and they are
        // wired here. triggerOnlyOnce is false so every pass fires again. The tests expect the
        // player at x 60 after three LoopLeft passes from x 0.
        Trigger("LoopLeft", () => level.AdjustPlayerPosition(20)).triggerOnlyOnce = false;
        Trigger("LoopRight", () => level.AdjustPlayerPosition(-20)).triggerOnlyOnce = false;
        level.loopCheckpoint1 = 3;
        level.loopCheckpoint2 = 6;
        level.timeCheckpoint1 = 15;
        level.timeCheckpoint2 = 10;
    }

    /// <summary>
    /// What every level holds, then the level's script with a trigger for each of its public
    /// methods without parameters.
    /// </summary>
    private static T Level<T>(string scene, int monologs) where T : MonoBehaviour
    {
        Add<RuleManager>("RuleManager");
        DialogManager dialog = Add<DialogManager>("DialogManager");
        dialog.dialogCanvasPrefab = CanvasPrefab();
        dialog.eventManagerPrefab = _eventSystemPrefab;
        // Each monolog is one 2 s line whose text is "<scene> #<index>", e.g. "Level02 #4", with a
        // matching audio path. The tests tell which monolog played by this text, so indexes must
        // match the level script's calls.
        dialog.monologs = Enumerable.Range(0, monologs).Select(i => new DialogManager.Monolog
        {
            priority = DialogManager.Priority.Normal,
            lines = new[] { new DialogManager.MonologLine { MessageText = $"{scene} #{i}", MessageAudio = $"event:/{scene}/{i}", hasDuration = true, duration = 2 } }
        }).ToArray();

        var player = new GameObject("Player") { layer = 8 };
        player.AddComponent<Rigidbody2D>().freezeRotation = true;
        player.AddComponent<CircleCollider2D>();
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<TriggerAudioWhenWalking>()._walkAudioPath = "event:/Player/Walk";
        Player script = player.AddComponent<Player>();
        script._jumpAudioPath = "event:/Player/Jump";
        // The tests expect walking and jump speeds of 6, which equals these 300s times the 0.02 s
        // frame.
        Host.Set(script, "_normalJump", new Vector2(0, 300));
        Host.Set(script, "_speed", 300f);
        Host.Set(script, "_playerAnimator", player.AddComponent<Animator>());
        Host.Set(script, "_visorSide", player.AddComponent<SpriteMeshInstance>());
        Host.Set(script, "_fullHealthColor", new Color(0, 1, 0));
        Host.Set(script, "_mediumHealthColor", new Color(1, 1, 0));
        Host.Set(script, "_lowHealthColor", Color.red);

        // The sceneLoaded handler in Register finds this object by the name "Ground".
        Add<BoxCollider2D>("Ground");
        Host.Set(Add<CameraFollow>("Camera"), "_target", player.transform);
        Image fade = Add<Image>("Fade");
        // Alpha defaults to 1, so every level starts fully black behind this image.
        fade.color = new Color(0, 0, 0);

        // The object is named after the type, so Level01 and Level01b both get an object called
        // "Level01".
        T level = Add<T>(typeof(T).Name);
        Host.Set(level, "fade", fade);
        // DeclaredOnly leaves out inherited MonoBehaviour members. CreateDelegate needs a void
        // return to match UnityAction; a public parameterless method that returns a value would
        // make it throw ArgumentException.
        foreach (MethodInfo method in typeof(T).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            if (method.GetParameters().Length == 0)
            {
                Trigger(method.Name, (UnityAction)method.CreateDelegate(typeof(UnityAction), level));
            }
        }
        return level;
    }

    /// <summary>
    /// The canvas and event-system prefabs, made once and shared by every level.
    /// </summary>
    private static DialogCanvas CanvasPrefab()
    {
        if (_canvasPrefab == null)
        {
            var canvas = new GameObject("DialogCanvas");
            // The objects are inactive and survive scene loads, so they serve only as templates
            // for the dialog.
            canvas.SetActive(false);
            Object.DontDestroyOnLoad(canvas);
            _canvasPrefab = canvas.AddComponent<DialogCanvas>();
            _canvasPrefab.subs = canvas.AddComponent<Text>();
            _canvasPrefab.primaryColor = new Color(0, 0, 0);
            _canvasPrefab.secondaryColor = new Color(1, 1, 1);
            _canvasPrefab.fadeRate = 4;

            var eventSystem = new GameObject("EventSystem");
            eventSystem.SetActive(false);
            Object.DontDestroyOnLoad(eventSystem);
            _eventSystemPrefab = eventSystem.AddComponent<EventSystem>();
        }
        return _canvasPrefab;
    }

    private static TriggerBox Trigger(string name, UnityAction call)
    {
        TriggerBox box = Add<TriggerBox>(name);
        // Each box gets its own new event, so a listener added here reaches only this box.
        box.enterTrigger = new TriggerBox.myEvent();
        box.enterTrigger.AddListener(call);
        return box;
    }

    private static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();
}
