/*
 * Plays whole scenes through their story. Each test loads a scene with Play, advances simulated
 * time with Host.Run or Host.Frame (a 0.02 s frame each), fires trigger boxes by name, then checks
 * subtitles, movement rules, the fade and the next scene. Subtitles are the generated "<scene>
 * #<index>" texts from Scenes, so every expected string names the monolog index the level script
 * played. Each of those lines lasts 2 s, which sets most of the waits below.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameFlowTests
{
    private static RuleManager Rules => RuleManager.Instance;

    [Fact]
    public void MenuLoadsTheFirstLevel()
    {
        Play.Load("Main");
        GameObject.Find("Menu").SendMessage("LoadFirstLevel");
        // LoadScene only takes effect at the end of a frame, so one frame must run before the
        // scene is checked.
        Host.Frame();
        Assert.Equal("Level01", Play.Scene);
    }

    /// <summary>
    /// From the first frame of a level that opens in the dark: walking is locked and subtitles
    /// inverted until monolog 0 ends, then the fade clears, monolog 1 plays and walking follows.
    /// The secondary level opens with its own monolog, and DEBUGSKIP skips it all.
    /// </summary>
    private static void AssertDarkOpening(string scene, string secondary, int secondaryMonolog)
    {
        Image fade = Play.Find<Image>("Fade");
        Assert.Equal(MovementDirection.NoWays, Rules.GetMovementDirection);
        Assert.True(Rules.TextColorInverted);
        Assert.Equal(scene + " #0", Play.Subtitle);
        // 2.6 s is past the end of monolog 0's 2 s line.
        Host.Run(2.6f);
        Assert.False(Rules.TextColorInverted);
        Assert.Equal(0, fade.color.a);
        Assert.Equal(scene + " #1", Play.Subtitle);
        Assert.Equal(MovementDirection.NoWays, Rules.GetMovementDirection);
        // 2 more seconds cover monolog 1's line, after which walking is unlocked both ways.
        Host.Run(2);
        Assert.Equal(MovementDirection.BothWays, Rules.GetMovementDirection);

        // The secondary variant opens on a different index: 10 for Level01b, 17 for Level04b.
        Play.Load(secondary);
        Host.Frame();
        Assert.Equal($"{secondary} #{secondaryMonolog}", Play.Subtitle);

        // Skipping the opening leaves no Fade object and an empty subtitle rather than a monolog.
        Play.Load(scene, skipOpening: true);
        Assert.Null(GameObject.Find("Fade"));
        Assert.Equal("", Play.Subtitle);
    }

    [Fact]
    public void Level01OpensInTheDarkThenLetsThePlayerWalk()
    {
        Play.Load("Level01");
        Host.Frame();
        Assert.False(Rules.CanJump);
        AssertDarkOpening("Level01", "Level01b", 10);
    }

    [Fact]
    public void Level01NarratesEachTriggerAndCountsWrongWalks()
    {
        Play.Load("Level01", skipOpening: true);
        // Each pair gives a trigger box name and the monolog index expected for it.
        Play.Narration("Level01", ("PlayerWalkedLeft", 2));
        Assert.Equal(MovementDirection.BothWays, Rules.GetMovementDirection);
        foreach ((string trigger, int monolog) in new[] { ("PlayerWalkedFurtherLeft", 3), ("PlayerWalkedLeftAchievement", 4), ("PlayerWalkedLeftFinal", 5) })
        {
            // Every wrong walk locks movement to OnlyRight. Resetting to BothWays first proves
            // each trigger sets the lock itself.
            Rules.SetMovementDirection(MovementDirection.BothWays);
            Play.Narration("Level01", (trigger, monolog));
            Assert.Equal(MovementDirection.OnlyRight, Rules.GetMovementDirection);
        }
        Play.Narration("Level01", ("NiceInstructions", 6), ("RudeInstructions", 7), ("TriggerSeeDoor", 8));
        Play.Trigger("NextLevel");
        Host.Frame();
        Assert.Equal("Level02", Play.Scene);
    }

    [Fact]
    public void Level01NeedsTwoWrongWalksToReachLevel02()
    {
        // One wrong walk sends NextLevel to Level01b; two, ending with PlayerWalkedLeftFinal,
        // reach Level02.
        foreach ((string[] wrongWalks, string next) in new[] { (new[] { "PlayerWalkedLeft" }, "Level01b"), (new[] { "PlayerWalkedLeft", "PlayerWalkedLeftFinal" }, "Level02") })
        {
            Play.Load("Level01", skipOpening: true);
            foreach (string trigger in wrongWalks)
            {
                Play.Trigger(trigger);
            }
            Play.Trigger("NextLevel");
            Host.Frame();
            Assert.Equal(next, Play.Scene);
        }
    }

    [Fact]
    public void Level02OpensThenPromptsAnIdlePlayer()
    {
        Play.Load("Level02");
        Host.Frame();
        Assert.Equal(MovementDirection.NoWays, Rules.GetMovementDirection);
        // At 1.6 s the fade is gone and monolog 0 shows. Walking unlocks by 3.6 s, and an idle
        // player gets monolog 1 by 13.6 s.
        Host.Run(1.6f);
        Assert.Null(GameObject.Find("Fade"));
        Assert.Equal("Level02 #0", Play.Subtitle);
        Host.Run(2);
        Assert.Equal(MovementDirection.BothWays, Rules.GetMovementDirection);
        Host.Run(10);
        Assert.Equal("Level02 #1", Play.Subtitle);
    }

    [Fact]
    public void Level02LeftPathEndsBelowTheLeftPlatform()
    {
        Play.Load("Level02");
        // 3.7 s gets past the opening, so movement is unlocked before the first trigger.
        Host.Run(3.7f);
        Play.Narration("Level02", ("PlayerMovedLeftArBeginingOfLevel", 2));
        Assert.NotNull(GameObject.Find("Wall"));
        // The left path removes the door but keeps the wall.
        Assert.Null(GameObject.Find("Door"));
        Play.Narration("Level02", ("LeftTriggerPlatform", 3));
        Host.Run(2);
        Play.Heard("Level02 #4");
        GameObject platform = GameObject.Find("LeftPlatform");
        Vector3 start = platform.transform.position;
        // One frame is enough for the left platform to move once monolog 4 has played.
        Host.Frame();
        Assert.NotEqual(start, platform.transform.position);
        // The player lands from above, with normal (0, 1); sideways contact does not count as a
        // landing (see PartTests).
        Host.Collide(GameObject.Find("Player"), platform, new Vector2(0, 1));
        Host.Run(2.5f);
        Play.Heard("Level02 #6");
        Play.Narration("Level02", ("PlayerReachedLeftUnderGround", 7));
        Assert.Equal("Level03", Play.Scene);
        // Play.Output holds the console, where the Text stub prints each subtitle, so this proves
        // the idle prompt never showed on this path.
        Assert.DoesNotContain("[Text] Level02 #1\n", Play.Output.ToString());

        // Second path: the player never lands on the left platform, and monolog 5 plays at about
        // 15.7 s. The level still moves on to Level03.
        Play.ShowPlatform("Left");
        Host.Run(15.7f);
        Play.Heard("Level02 #5");
        Assert.Equal("Level03", Play.Scene);
    }

    [Fact]
    public void Level02RightPathEndsOnTheRightPlatform()
    {
        Play.Load("Level02");
        Host.Run(3.7f);
        Play.Narration("Level02", ("PlayerMovedRightATBeginingOfLevel", 8));
        Assert.NotNull(GameObject.Find("Wall"));
        Play.Narration("Level02", ("RightTriggerPlatform", 9));
        Host.Run(2);
        Play.Heard("Level02 #10");
        Host.Collide(GameObject.Find("Player"), GameObject.Find("RightPlatform"), new Vector2(0, 1));
        Host.Frame();
        // Landing on the right platform brings monolog 13 in the same frame and locks movement.
        // Level03 follows 2.1 s later.
        Assert.Equal("Level02 #13", Play.Subtitle);
        Assert.Equal(MovementDirection.NoWays, Rules.GetMovementDirection);
        Host.Run(2.1f);
        Assert.Equal("Level03", Play.Scene);

        // Without a landing, monolog 11 comes after 14 s and is still showing 21.8 s later.
        // Monolog 12 follows 4.2 s after that.
        Play.ShowPlatform("Right");
        Host.Run(14);
        Play.Heard("Level02 #11");
        Host.Run(21.8f);
        Assert.Equal("Level02 #11", Play.Subtitle);
        Host.Run(4.2f);
        Play.Heard("Level02 #12");
        Assert.Equal("Level03", Play.Scene);
    }

    [Fact]
    public void Level03OpensWithAnInstantCamera()
    {
        Play.Load("Level03");
        Host.Frame();
        // Unlike the other checks, the fade is still present on the first frame; it is gone by 1.6
        // s.
        Assert.NotNull(GameObject.Find("Fade"));
        Host.Run(1.6f);
        Assert.Null(GameObject.Find("Fade"));
        Assert.True(Rules.CameraInstantJump);
        Assert.Equal(MovementDirection.BothWays, Rules.GetMovementDirection);
        Assert.Equal("Level03 #16", Play.Subtitle);
    }

    [Fact]
    public void Level03LoopExhaustsThePlayerThenEnds()
    {
        Play.Load("Level03");
        Host.Run(4);
        Transform player = GameObject.Find("Player").transform;
        for (int i = 0; i < 3; i++)
        {
            Play.Trigger("LoopLeft");
        }
        // Three left loops move the player 3 × 20 = 60 units to the right.
        Assert.Equal(60, player.position.x);
        Assert.Equal("Level03 #15", Play.Subtitle);
        Host.Run(2.5f);
        for (int i = 0; i < 3; i++)
        {
            Play.Trigger("LoopRight");
        }
        // Three right loops bring x back to 0. The player ends exhausted: rotation is no longer
        // frozen and movement is locked.
        Assert.Equal(0, player.position.x);
        Assert.Equal("Level03 #20", Play.Subtitle);
        Assert.False(player.GetComponent<Rigidbody2D>().freezeRotation);
        Assert.Equal(MovementDirection.NoWays, Rules.GetMovementDirection);
        // After 10.6 s the screen is fully black and the text inverted. Monolog 21 then leads to
        // Level04 within 2 s.
        Host.Run(10.6f);
        Assert.Equal(1, Play.Find<Image>("Fade").color.a);
        Assert.True(Rules.TextColorInverted);
        Assert.Equal("Level03 #21", Play.Subtitle);
        Host.Run(2);
        Assert.Equal("Level04", Play.Scene);
    }

    [Fact]
    public void Level03PromptsAnIdlePlayerThenEnds()
    {
        Play.Load("Level03");
        // Each wait ends just past timeCheckpoint1 = 15 and then timeCheckpoint2 = 10, the values
        // set in Scenes.
        Host.Run(15.2f);
        Assert.Equal("Level03 #17", Play.Subtitle);
        Host.Run(10.1f);
        Assert.Equal("Level03 #19", Play.Subtitle);
        Host.Run(6.6f);
        Play.Heard("Level03 #21");
        Assert.Equal("Level04", Play.Scene);

        Play.Load("Level03");
        Host.Run(4);
        // ChangeMindAgain changes the idle prompt: monolog 18 instead of 17.
        Play.Trigger("ChangeMindAgain");
        Host.Run(11.5f);
        Assert.Equal("Level03 #18", Play.Subtitle);
    }

    [Fact]
    public void Level03NarratesEachTrigger()
    {
        Play.Load("Level03");
        Host.Run(4);
        Play.Narration("Level03", ("PreLoopLeft", 11), ("PreLoopRight", 12), ("ChangeMind", 13), ("ChangeMindAgain", 14));
    }

    [Fact]
    public void Level04OpensInTheDarkAndEasesTheCamera()
    {
        Play.Load("Level04");
        // Instant jump is switched on before the first frame, so the check shows that Level04's
        // opening turns it off.
        Rules.SetCameraInstantJump(true);
        Host.Frame();
        Assert.False(Rules.CameraInstantJump);
        AssertDarkOpening("Level04", "Level04b", 17);
    }

    [Fact]
    public void Level04NarratesEachTrigger()
    {
        Play.Load("Level04", skipOpening: true);
        // WellJumped's monolog is 14, out of sequence with its neighbours; the indexes follow the
        // level script, not trigger order.
        Play.Narration("Level04", ("NiceTry", 2), ("Instructions", 3), ("GetReadyToJump", 4), ("WellJumped", 14),
            ("IsntThisNice", 5), ("LeftTwist", 9), ("Left4b", 10), ("YouMadeIt", 16));
    }

    [Fact]
    public void Level04TwistTurnsGravityUpAndBack()
    {
        Play.Load("Level04", skipOpening: true);
        Transform player = GameObject.Find("Player").transform;
        Play.Narration("Level04", ("PreTwist", 6));
        // During the twist, gravity points up and the player is flipped (scale y -0.1). EndTwist
        // restores both.
        Assert.Equal(new Vector2(0, 9.81f), Physics2D.gravity);
        Assert.Equal(-0.1f, player.localScale.y);
        Play.Narration("Level04", ("DuringTwist", 7), ("EndTwist", 8));
        Assert.Equal(new Vector2(0, -9.81f), Physics2D.gravity);
        Assert.Equal(0.1f, player.localScale.y);
    }

    [Fact]
    public void Level04FallRespawnsBeforeOrPastTheGap()
    {
        // Falling before IsntThisNice respawns at x 23 with monolog 13. After it, the player
        // respawns at x 53 with monolog 18.
        foreach ((bool crossed, int monolog, float x) in new[] { (false, 13, 23f), (true, 18, 53f) })
        {
            Play.Load("Level04", skipOpening: true);
            if (crossed)
            {
                Play.Narration("Level04", ("IsntThisNice", 5));
            }
            Play.Narration("Level04", ("FellDown", monolog));
            Assert.Equal(new Vector3(x, -2, 0), GameObject.Find("Player").transform.position);
        }
    }

    [Fact]
    public void Level04GoodbyeFadesOutToTheMenu()
    {
        Play.Load("Level04", skipOpening: true);
        Play.Trigger("Goodbye");
        Assert.Equal(MovementDirection.NoWays, Rules.GetMovementDirection);
        // Goodbye ends on a black screen with inverted text and monolog 15, and returns to Main 2
        // s later.
        Host.Run(2.6f);
        Play.Heard("Level04 #11");
        Assert.Equal(1, Play.Find<Image>("Fade").color.a);
        Assert.True(Rules.TextColorInverted);
        Assert.Equal("Level04 #15", Play.Subtitle);
        Host.Run(2);
        Assert.Equal("Main", Play.Scene);

        Play.Load("Level04", skipOpening: true);
        // AiWin skips the goodbye and loads Level04b on the next frame.
        Play.Trigger("AiWin");
        Host.Frame();
        Assert.Equal("Level04b", Play.Scene);
    }
}
