/*
 * Tests single components of the game on a loaded scene, mostly Level01 with its opening skipped
 * so nothing locks movement or covers subtitles. Each test changes one input or rule through Host,
 * RuleManager or the component itself, then checks the result after whole 0.02 s frames. Expected
 * numbers come from the values Scenes writes into each component, e.g. a speed of 300 over one
 * frame matches a velocity of 6. Audio and subtitles are checked in the console output captured by
 * Play.Output.
 */
using System.Collections.Generic;
using System.Linq;
using Anima2D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PartTests
{
    private static RuleManager Rules => RuleManager.Instance;

    private static GameObject LoadPlayer()
    {
        Play.Load("Level01", skipOpening: true);
        return GameObject.Find("Player");
    }

    [Fact]
    public void PlayerWalksAndFacesTheWayOfTheInput()
    {
        Rigidbody2D body = LoadPlayer().GetComponent<Rigidbody2D>();
        Host.SetAxis("Horizontal", 1);
        // Run(0.04f) is two frames. The facing follows the input sign: scale x is 0.1 facing right
        // and -0.1 facing left.
        Host.Run(0.04f);
        Assert.Equal(6, body.velocity.x, 3);
        Assert.Equal(0.1f, body.transform.localScale.x);
        Host.SetAxis("Horizontal", -1);
        Host.Run(0.04f);
        Assert.Equal(-6, body.velocity.x, 3);
        Assert.Equal(-0.1f, body.transform.localScale.x);
    }

    [Fact]
    public void MovementRulesBlockTheirDirections()
    {
        Rigidbody2D body = LoadPlayer().GetComponent<Rigidbody2D>();
        // Each tuple gives a rule, the axis input and the expected horizontal velocity. Scale is
        // still checked against input × 0.1, so facing turns even when the rule blocks the move.
        foreach ((MovementDirection rule, float input, float velocity) in new[] { (MovementDirection.OnlyRight, -1f, 0f), (MovementDirection.OnlyRight, 1f, 6f),
            (MovementDirection.OnlyLeft, 1f, 0f), (MovementDirection.OnlyLeft, -1f, -6f), (MovementDirection.NoWays, 1f, 0f) })
        {
            Rules.SetMovementDirection(rule);
            Host.SetAxis("Horizontal", input);
            Host.Frame();
            // The first frame applies rule and input. Zeroing the velocity then leaves the second
            // frame to show only what the rule lets through.
            body.velocity = Vector2.zero;
            Host.Frame();
            Assert.Equal(velocity, body.velocity.x, 3);
            Assert.Equal(input * 0.1f, body.transform.localScale.x);
        }
    }

    [Fact]
    public void PlayerJumpsAwayFromTheFloor()
    {
        GameObject player = LoadPlayer();
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        Host.Press(KeyCode.Space);
        Host.Run(0.04f);
        Assert.Equal(6, body.velocity.y, 3);
        Assert.True(player.GetComponent<Animator>().GetBool("Jumping"));
        Assert.Contains("[FMOD] event:/Player/Jump at", Play.Output.ToString());

        body.velocity = Vector2.zero;
        // With reversed gravity, a jump goes downward at the same speed.
        Rules.UseNormalGravity(false);
        Host.Press(KeyCode.Space);
        Host.Run(0.04f);
        Assert.Equal(-6, body.velocity.y, 3);

        body.velocity = Vector2.zero;
        Rules.UseNormalGravity(true);
        // With AlwaysJump set, landing alone makes the player jump; Space is not pressed again.
        Rules.SetAlwaysJump(true);
        Host.Collide(player, GameObject.Find("Ground"), new Vector2(0, 1));
        Host.Frame();
        Assert.Equal(6, body.velocity.y, 3);
    }

    [Fact]
    public void PlayerIsGroundedOnlyWhileOnAFloor()
    {
        GameObject player = LoadPlayer();
        GameObject ground = GameObject.Find("Ground");
        Animator animator = player.GetComponent<Animator>();
        // Once separated from the ground, Space does nothing. A ground contact clears Jumping, and
        // the next Space jumps again.
        Host.Separate(player, ground);
        Host.Press(KeyCode.Space);
        Host.Run(0.04f);
        Assert.False(animator.GetBool("Jumping"));

        animator.SetBool("Jumping", true);
        Host.Collide(player, ground, new Vector2(0, 1));
        Assert.False(animator.GetBool("Jumping"));
        Host.Press(KeyCode.Space);
        Host.Run(0.04f);
        Assert.True(animator.GetBool("Jumping"));
    }

    [Fact]
    public void GroundingNormalFollowsGravity()
    {
        GameObject player = LoadPlayer();
        GameObject ground = GameObject.Find("Ground");
        Animator animator = player.GetComponent<Animator>();
        // Under normal gravity the normal -1 does not ground the player. Under reversed gravity +1
        // does not, and -1 does.
        foreach ((bool normalGravity, float normalY, bool grounds) in new[] { (true, -1f, false), (false, 1f, false), (false, -1f, true) })
        {
            Rules.UseNormalGravity(normalGravity);
            animator.SetBool("Jumping", true);
            Host.Collide(player, ground, new Vector2(0, normalY));
            Assert.Equal(grounds, !animator.GetBool("Jumping"));
            Host.Separate(player, ground);
        }
    }

    [Fact]
    public void HealthColoursTheVisorAndPositionMovesThePlayer()
    {
        SpriteMeshInstance visor = LoadPlayer().GetComponent<SpriteMeshInstance>();
        // The three colours are the ones Scenes assigns to the full, medium and low health fields.
        Assert.Equal(new Color(0, 1, 0), visor.color);
        Player.Instance.SetHealthLevel(HealthLevel.Medium);
        Assert.Equal(new Color(1, 1, 0), visor.color);
        Player.Instance.SetHealthLevel(HealthLevel.Low);
        Assert.Equal(Color.red, visor.color);
        Player.Instance.SetPlayerPosition(new Vector2(3, 4));
        Assert.Equal(new Vector3(3, 4, 0), visor.transform.position);
    }

    [Fact]
    public void EscapeQuitsTheGame()
    {
        LoadPlayer();
        // The Escape press quits through Application.Quit, which clears isPlaying in the stub.
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.False(Application.isPlaying);
    }

    [Fact]
    public void FirstRuleManagerOutlivesSceneLoads()
    {
        Play.Load("Main");
        RuleManager first = Rules;
        first.SetAlwaysJump(true);
        // Level01 adds its own RuleManager, but the one from Main stays in charge and keeps its
        // flags.
        SceneManager.LoadScene("Level01");
        Host.Frame();
        Assert.Same(first, Rules);
        Assert.True(Rules.ShouldAlwaysJump);
        first.gameObject.SetActive(false);
        // GameObject.Find only returns active objects, so null here also shows that no second
        // RuleManager was left after the load.
        Assert.Null(GameObject.Find("RuleManager"));
    }

    private static DialogManager.MonologLine Line(string text, float duration) =>
        new DialogManager.MonologLine { MessageText = text, MessageAudio = "event:/" + text, hasDuration = true, duration = duration };

    [Fact]
    public void DialogManagerPlaysMonologLinesThenItsCallback()
    {
        LoadPlayer();
        DialogManager dialog = DialogManager.instance;
        // Monolog 0 is replaced by two 1 s lines, so the callback should come only after about 2
        // s.
        dialog.monologs[0].lines = new[] { Line("first", 1), Line("second", 1) };
        bool called = false;
        Assert.True(dialog.TriggerMonolog(0, () => called = true));
        Host.Frame();
        Assert.Equal("first", Play.Subtitle);
        Assert.Contains("[FMOD] event:/first at", Play.Output.ToString());
        Host.Run(1.5f);
        Assert.Equal("second", Play.Subtitle);
        Assert.False(called);
        Host.Run(1);
        Assert.True(called);
        Assert.Equal(0, GameObject.FindObjectOfType<Text>().color.a);
        // An index one past the last monolog is refused with false.
        Assert.False(dialog.TriggerMonolog(dialog.monologs.Length));

        DialogCanvas canvas = GameObject.FindObjectOfType<DialogCanvas>();
        SceneManager.LoadScene("Level02");
        Host.Frame();
        // Each level load gives a new live canvas and event system, made from the shared
        // templates.
        Assert.NotSame(canvas, GameObject.FindObjectOfType<DialogCanvas>());
        Assert.NotNull(GameObject.FindObjectOfType<DialogCanvas>());
        Assert.NotNull(GameObject.FindObjectOfType<EventSystem>());
    }

    [Fact]
    public void HigherPriorityMonologInterruptsAndOthersWait()
    {
        LoadPlayer();
        DialogManager dialog = DialogManager.instance;
        // Monolog 1 becomes low priority and monolog 2 high; the others stay normal.
        dialog.monologs[1].priority = DialogManager.Priority.Low;
        dialog.monologs[2].priority = DialogManager.Priority.High;
        dialog.TriggerMonolog(0);
        Host.Frame();
        Assert.True(dialog.TriggerMonolog(1));
        // Both calls are accepted while monolog 0 plays, yet monolog 0 is still on screen 0.5 s
        // later, so they wait.
        Assert.True(dialog.TriggerMonolog(3));
        Host.Run(0.5f);
        Assert.Equal("Level01 #0", Play.Subtitle);
        bool called = false;
        // The high-priority monolog replaces monolog 0 within 0.5 s, and its callback runs once
        // its 2 s line ends.
        Assert.True(dialog.TriggerMonolog(2, () => called = true));
        Host.Run(0.5f);
        Assert.Equal("Level01 #2", Play.Subtitle);
        Assert.True(dialog.TriggerMonolog(1));
        Host.Run(2.5f);
        Assert.True(called);
    }

    [Fact]
    public void DialogCanvasSwapsTextOnlyOnceFadedOut()
    {
        LoadPlayer();
        DialogCanvas canvas = GameObject.FindObjectOfType<DialogCanvas>();
        canvas.ShowText("one");
        // With fadeRate 4 from Scenes, 0.3 s is enough for a full fade in or out.
        Host.Run(0.3f);
        Assert.Equal("one", canvas.subs.text);
        Assert.Equal(new Color(0, 0, 0, 1), canvas.subs.color);
        canvas.ShowText("two");
        Host.Run(0.2f);
        // A new text waits for the old one to fade out: "one" is still shown at 0.2 s and "two"
        // appears by 0.6 s.
        Assert.Equal("one", canvas.subs.text);
        Host.Run(0.4f);
        Assert.Equal("two", canvas.subs.text);
        Assert.Equal(1, canvas.subs.color.a);
        canvas.HideText();
        Host.Run(0.3f);
        Assert.Equal(0, canvas.subs.color.a);
        Rules.SetTextColorInverted(true);
        canvas.ShowText("three");
        Host.Run(0.3f);
        // Inverted text uses the canvas's secondary colour, white, instead of the primary black.
        Assert.Equal(new Color(1, 1, 1, 1), canvas.subs.color);
    }

    [Fact]
    public void CameraEasesOrJumpsToItsTarget()
    {
        Transform player = LoadPlayer().transform;
        Transform camera = GameObject.Find("Camera").transform;
        player.position = new Vector3(10, 0, 0);
        Host.Frame();
        // After one frame the camera has covered 0.4 of the player's 10 units. With instant jump
        // it lands on 10 exactly.
        Assert.Equal(0.4f, camera.position.x, 3);
        Rules.SetCameraInstantJump(true);
        Host.Frame();
        Assert.Equal(10, camera.position.x);
    }

    [Fact]
    public void PlatformMovesOnlyOnceStartedAndSeesLandings()
    {
        GameObject platform = Play.ShowPlatform("Left");
        // The platform holds its start position for 1.4 s after it is shown and is moving by 2 s.
        Host.Run(1.4f);
        Assert.Equal(new Vector3(-8, -1, 0), platform.transform.position);
        Host.Run(0.6f);
        Assert.NotEqual(new Vector3(-8, -1, 0), platform.transform.position);

        int landings = 0;
        platform.GetComponent<Platform>().playerLandedOnPlatformEvent += () => landings++;
        // Neither a sideways player contact nor the Ground touching the platform counts. Only the
        // player landing from above fires the event.
        Host.Collide(GameObject.Find("Player"), platform, new Vector2(1, 0));
        Host.Collide(GameObject.Find("Ground"), platform, new Vector2(0, 1));
        Assert.Equal(0, landings);
        Host.Collide(GameObject.Find("Player"), platform, new Vector2(0, 1));
        Assert.Equal(1, landings);
    }

    [Fact]
    public void PlatformTurnsAtBothEnds()
    {
        GameObject platform = Play.ShowPlatform("Left");
        Host.Run(1.8f);
        var heights = new List<float>();
        // 150 frames are 3 s. Because MoveTowards lands exactly on its target, the top height 3 is
        // found exactly. Every step stays under 0.1 per frame.
        for (int i = 0; i < 150; i++)
        {
            Host.Frame();
            heights.Add(platform.transform.position.y);
        }
        int top = heights.IndexOf(3);
        Assert.True(top >= 0);
        Assert.Contains(-1, heights.Skip(top));
        Assert.All(heights, y => Assert.InRange(y, -1, 3));
        Assert.All(heights.Zip(heights.Skip(1), (a, b) => Mathf.Abs(b - a)), step => Assert.True(step < 0.1f));
    }

    [Fact]
    public void TriggerBoxFiresOnceAndDrawsTranslucentRed()
    {
        LoadPlayer();
        GameObject box = GameObject.Find("NiceInstructions");
        box.SendMessage("OnDrawGizmos");
        Assert.Equal(new Color(1, 0, 0, 0.25f), Gizmos.color);
        // NiceInstructions brings Level01 monolog 6, and a box that fires once deactivates itself.
        box.SendMessage("OnTriggerEnter2D");
        Host.Frame();
        Assert.Equal("Level01 #6", Play.Subtitle);
        Assert.False(box.activeSelf);
    }

    [Fact]
    public void WalkSoundPlaysWhereThePlayerIs()
    {
        GameObject player = LoadPlayer();
        player.transform.position = new Vector3(2, 0, 0);
        player.SendMessage("TriggerAudio");
        player.transform.position = new Vector3(5, 0, 0);
        player.SendMessage("TriggerAudio");
        // Each sound is placed where the player stands when the call is made, not where it ends
        // up.
        Assert.Contains("[FMOD] event:/Player/Walk at (2.00, 0.00, 0.00)", Play.Output.ToString());
        Assert.Contains("[FMOD] event:/Player/Walk at (5.00, 0.00, 0.00)", Play.Output.ToString());
    }

    [Fact]
    public void SpinnerRotatesAroundZ()
    {
        Play.Load("Main");
        Host.Run(1);
        // A speed of 90 over one second of 0.02 s frames turns the spinner to 90 degrees.
        Assert.Equal(90, GameObject.Find("Spinner").transform.rotation.eulerAngles.z, 2);
    }

    [Fact]
    public void BackgroundScrollsLeftAndWraps()
    {
        Play.Load("Main");
        Transform background = GameObject.Find("Background").transform;
        Host.Run(1);
        Assert.Equal(-2, background.position.x, 3);
        // One frame at speed 2 moves the background 0.04 to about -18.03. The test expects it to
        // wrap to (18, 0, 10), which also resets y and z.
        background.position = new Vector3(-17.99f, 5, 0);
        Host.Frame();
        Assert.Equal(new Vector3(18, 0, 10), background.position);
    }
}
