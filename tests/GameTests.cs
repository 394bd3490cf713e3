/*
 * Checks the game end to end through the stub engine and the console lines that the engine and
 * game print. The constructor sends Console output into a transcript, clears every object,
 * coroutine and key left by an earlier test, resets the level counter and calls Program.Start.
 * Each test then feeds lines through Program.Run and asserts on the transcript, Engine.Current or
 * the live objects. Engine, Time and Input are static and shared, which is why parallel test runs
 * are turned off for the assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game played through the example's scenes and input, one line a frame.
public class GameTests
{
    /// <summary>
    /// Holds every console write since this test's constructor, so Count totals lines across the
    /// whole test rather than the last frame.
    /// </summary>
    private readonly StringWriter _transcript = new StringWriter();

    public GameTests()
    {
        // Output is redirected first so that anything Program.Start prints lands in this test's
        // transcript.
        Console.SetOut(_transcript);
        Engine.Clear();
        // CurrentLevel is static and would otherwise carry over from the previous test.
        GameManager.CurrentLevel = 0;
        Program.Start();
    }

    private static void Play(params string[] lines) => Array.ForEach(lines, Program.Run);
    /// <summary>
    /// Escaping makes brackets and the percent sign match literally, and the match is a substring,
    /// so "[audio] Footstep" also counts "[audio] Footstep (once)".
    /// </summary>
    private int Count(string line) => Regex.Matches(_transcript.ToString(), Regex.Escape(line)).Count;
    private static PlayerController Controller => Object.FindObjectOfType<PlayerController>();
    private static Rigidbody Sphere(Player player) => player.GetComponentInChildren<Rigidbody>();
    /// <summary>
    /// First throws if the player has no renderer named Face, which fails the test instead of
    /// returning null.
    /// </summary>
    private static Material Face(Player player) => player.GetComponentsInChildren<Renderer>().First(r => r.name == "Face").material;

    // Level 1 once its wound-start animation is over and input is on.
    private static void StartLevel() => Play("key A", "wait 4");

    private static Color HandColor(Manina hand)
    {
        var block = new MaterialPropertyBlock();
        hand.ParentRenderer.GetPropertyBlock(block);
        return block.GetColor("_BaseColor");
    }

    /// <summary>
    /// Written out by hand because the stub Vector3 offers no distance or magnitude.
    /// </summary>
    private static float Distance(Vector3 a, Vector3 b) =>
        (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

    [Fact]
    public void MenuOpensCreditsOnCAndTheFirstLevelOnAnyOtherKeyAndCreditsReturn()
    {
        // By the assertions, two C presses end in scene 3, A then returns to scene 0, and one
        // further A reaches scene 1.
        Play("key C", "key C");
        Assert.Equal(3, Engine.Current);
        Play("key A");
        Assert.Equal(0, Engine.Current);
        // The empty line is a frame with no key, so the next A is not held over from the frame
        // before, which the stub's GetKeyDown and anyKeyDown would not report.
        Play("", "key A");
        Assert.Equal(1, Engine.Current);
    }

    [Fact]
    public void IntroPlaysItsEffectOnceThenTheIntroMusicOneSecondBeforeTheEffectEnds()
    {
        // At 1.9 seconds only the effect has played; 0.3 seconds later the looped intro music has
        // started exactly once.
        Play("wait 1.9");
        Assert.Equal(1, Count("[audio] IntroFX (once)"));
        Assert.Equal(0, Count("[audio] Intro (looped)"));
        Play("wait 0.3");
        Assert.Equal(1, Count("[audio] Intro (looped)"));
    }

    [Fact]
    public void GameOverAndEndScreensPlayTheirClipAndAnyKeyReturnsToTheMenu()
    {
        foreach (var (scene, clip) in new[] { (4, "GameOverClip"), (5, "ThankYouForPlaying") })
        {
            Play("key A");
            // Engine.Load switches scene at once, outside any frame; the A on the next frame must
            // leave the scene in place, and only the later Space returns to scene 0.
            Engine.Load(scene);
            Play("key A");
            Assert.Equal(scene, Engine.Current);
            Assert.Equal(1, Count($"[audio] {clip}"));
            Play("key Space");
            Assert.Equal(0, Engine.Current);
        }
    }

    [Fact]
    public void LevelStartSpawnsThePairShowsTheLivesAndKeepsInputOffDuringTheWoundStart()
    {
        Play("key A", "");
        var controller = Controller;
        // Assert.Equal compares the stub Vector3s field by field through the struct's default
        // Equals, so these positions must be exact.
        Assert.Equal(new Vector3(-2, 2, 0), controller.Player1.transform.position);
        Assert.Equal(new Vector3(2, 2, 0), controller.Player2.transform.position);
        Assert.Equal(2, Object.FindObjectOfType<LevelManager>().Icons.Count);
        Assert.Equal(1, Count("[audio] LevelSong (looped)"));
        Assert.Equal(1, Count("[audio] WoundStart (once)"));
        Assert.NotNull(GameObject.Find("WoundStart"));
        // A move given during the wound-start animation must leave the sphere unspun, and 3.5
        // seconds later the WoundStart object is gone and input is on.
        Play("p1 Move Horizontal -1");
        Assert.Equal(Vector3.zero, Sphere(controller.Player1).angularVelocity);
        Play("wait 3.5");
        Assert.Null(GameObject.Find("WoundStart"));
        Assert.True(controller.IsInputEnabled);
    }

    [Fact]
    public void MoveTurnsAFreeSphereUpToItsMaxTorqueAndSwingsAGrabbingBodyAroundTheHand()
    {
        StartLevel();
        var player = Controller.Player1;
        var sphere = Sphere(player);
        // The stub's AddTorque adds torque times 0.1 each frame, so 0.1 after one frame means a
        // torque of 1 on z; over 60 frames the spin must peak between 5 and 5.11 and also read
        // exactly 0 at some frame.
        var spins = Enumerable.Range(0, 60).Select(_ => { Play("p1 Move Horizontal -1"); return sphere.angularVelocity.z; }).ToList();
        Assert.Equal(0.1f, spins[0], 4);
        Assert.InRange(spins.Max(), 5f, 5.11f);
        Assert.Contains(0f, spins);

        Play("enter p1.hand0 GrabPoint", "p1 Grab");
        // The pivot sits 0.4 along x from the grabbing hand; the sphere must move but keep its
        // distance to that pivot to four decimals, that is, swing around it.
        var pivot = player.ManineTriggers[0].transform.position + new Vector3(0.4f, 0, 0);
        var start = sphere.position;
        Play("p1 Grab; p1 Move Horizontal 1");
        Assert.NotEqual(start, sphere.position);
        Assert.Equal(Distance(start, pivot), Distance(sphere.position, pivot), 4);
    }

    [Fact]
    public void HandsTurnGreenOnAGrabPointAndRedOffItAndStepOncePerContact()
    {
        StartLevel();
        var hand = Controller.Player1.ManineTriggers[0];
        Play("enter p1.hand0 GrabPoint");
        Assert.True(hand.IsColliding);
        Assert.Equal(Color.green, HandColor(hand));
        Play("exit p1.hand0 GrabPoint");
        Assert.False(hand.IsColliding);
        Assert.Equal(Color.red, HandColor(hand));
        Assert.Equal(0, Count("[audio] Footstep"));
        // Two point contacts in a row add a single footstep, and leaving and re-entering Point1
        // adds one more.
        Play("enter p1.hand0 Point0", "enter p1.hand0 Point1");
        Assert.Equal(1, Count("[audio] Footstep"));
        Play("exit p1.hand0 Point1", "enter p1.hand0 Point1");
        Assert.Equal(2, Count("[audio] Footstep"));
    }

    [Fact]
    public void GrabHoldsOnlyAHandOnAGrabPointAndBlocksBothPlayersUntilRelease()
    {
        StartLevel();
        var (player1, player2) = (Controller.Player1, Controller.Player2);
        // Grab with no hand on a grab point does nothing.
        Play("p1 Grab");
        Assert.False(player1.IsGrabbing);

        Play("enter p1.hand1 GrabPoint; enter p2.hand0 GrabPoint", "p1 Grab");
        var hand = player1.ManineTriggers[1];
        Assert.True(player1.IsGrabbing);
        Assert.Equal(Color.yellow, HandColor(hand));
        Assert.True(Sphere(player1).freezeRotation);
        Assert.Equal(1, Count("[audio] Grab"));
        // While player 1 holds, player 2 cannot grab even on a grab point, and player 1 keeps the
        // first hand although another hand touches a grab point.
        Play("p1 Grab; p2 Grab; enter p1.hand0 GrabPoint", "p1 Grab; p2 Grab");
        Assert.False(player2.IsGrabbing);
        Assert.Same(hand, player1.CurrentManinaColliding);
        Play("p1 Grab", "p1 Grab; p2 Grab");
        Assert.False(player2.IsGrabbing);

        // A frame without Grab releases the hold, and both players may grab again.
        Play("");
        Assert.False(player1.IsGrabbing);
        Assert.True(player1.CanGrab && player2.CanGrab);
        Assert.False(Sphere(player1).freezeRotation);
    }

    [Fact]
    public void StretchChangesBodyAndFaceWithinItsThreeLevelsButNotWhileLocked()
    {
        StartLevel();
        var player = Controller.Player1;
        var body = player.GetComponentInChildren<StretchablePlayer>().transform;
        // One ScaleUp gives 1 + 1 × 0.5 × 1 = 1.5; two more only reach level 2, so 2, and three
        // ScaleDowns stop at level 0, so 1.
        Play("p1 ScaleUp", "");
        Assert.Equal(1.5f, body.localScale.y);
        Assert.Equal("Face1", Face(player).name);
        Play("p1 ScaleUp", "", "p1 ScaleUp", "");
        Assert.Equal(2f, body.localScale.y);
        Play("p1 ScaleDown", "", "p1 ScaleDown", "", "p1 ScaleDown", "");
        Assert.Equal(1f, body.localScale.y);
        Assert.Equal("Face0", Face(player).name);

        // IsLocked is set directly, which skips the lock input and its checks.
        player.IsLocked = true;
        Play("p1 ScaleUp", "");
        Assert.Equal(1f, body.localScale.y);
    }

    [Fact]
    public void APointIsCoveredWhileAPlayersBodyIsOnIt()
    {
        StartLevel();
        var point = GameObject.Find("Point0").GetComponent<SpawnedCollider>();
        Play("enter Point0 p1");
        Assert.True(point.IsCovered);
        // Only a player's body covers a point; a hand entering it does not.
        Play("exit Point0 p1", "enter Point0 p1.hand0");
        Assert.False(point.IsCovered);
    }

    [Fact]
    public void LockNeedsBothPlayersThenLocksThemAndChecksTheWounds()
    {
        StartLevel();
        var (player1, player2) = (Controller.Player1, Controller.Player2);
        // Lock from one player alone, even on two frames, does nothing; both players must press it
        // on the same frame.
        Play("p1 Lock", "p1 Lock");
        Assert.False(player1.IsLocked);
        Play("p1 Lock; p2 Lock");
        Assert.True(player1.IsLocked && player2.IsLocked);
        // Locked players have no colliders left, and each player's lock plays its own Lock sound,
        // hence two.
        Assert.Empty(player1.GetComponentsInChildren<Collider>());
        Assert.Equal("Face3", Face(player1).name);
        Assert.Equal(new Color(0.34902f, 0.10588f, 0.10196f), HandColor(player2.ManineTriggers[0]));
        Assert.Equal(2, Count("[audio] Lock"));
        Assert.Equal(1, Count("[ui] Label: 0%"));
    }

    [Fact]
    public void TheBubbleShowsTheCoveredShareOverTheLastPointCountsEachPointOnceAndHides()
    {
        StartLevel();
        var wound = Object.FindObjectOfType<SplineArea>();
        var bubble = GameObject.Find("Fumetto(Clone)").transform;
        // One of four points covered gives 25%; the bubble sits at (3, 4, 2.2) while shown and is
        // moved to (-100, -100, -100) to hide.
        Play("enter Point0 p1", "p1 Lock; p2 Lock");
        Assert.Equal(1, Count("[ui] Label: 25%"));
        Play("wait 7.5");
        Assert.Equal(new Vector3(3, 4, 2.2f), bubble.position);
        Play("wait 1");
        Assert.Equal(new Vector3(-100, -100, -100), bubble.position);

        // Checking again with Point0 still covered keeps 25%, so a point is counted once however
        // often it is checked.
        Play("p1 Lock; p2 Lock");
        Assert.Equal(25, wound.PercentageCovered);
        Assert.Equal(2, Count("[ui] Label: 25%"));
    }

    [Fact]
    public void AStitchedWoundLeadsToTheNextLevelThenAfterTheLastToTheWinScene()
    {
        StartLevel();
        // Covering Point0 and Point1 stitches level 1; input is then off, and after 4 seconds
        // scene 2 runs with LevelSong still counted once, so the song was not played again.
        Play("enter Point0 p1; enter Point1 p2", "p1 Lock; p2 Lock");
        Assert.Equal(1, Count("[audio] WoundStitched"));
        Play("p1 Move Horizontal -1");
        Assert.Equal(Vector3.zero, Sphere(Controller.Player1).angularVelocity);
        Play("wait 4");
        Assert.Equal(2, Engine.Current);
        Assert.Equal(1, Count("[audio] LevelSong"));

        Play("wait 4", "enter Point2 p1; enter Point3 p2", "p1 Lock; p2 Lock", "wait 4");
        Assert.Equal(5, Engine.Current);
        // After the win scene, playing through from the menu reaches scene 2 again, so a win
        // starts the next game at the first level.
        Play("key A", "", "key A", "wait 4", "enter Point0 p1; enter Point1 p2", "p1 Lock; p2 Lock", "wait 4");
        Assert.Equal(2, Engine.Current);
    }

    [Fact]
    public void AFailedCheckSpawnsANewPairWhileLivesRemainElseTheGameIsOver()
    {
        StartLevel();
        var level = Object.FindObjectOfType<LevelManager>();
        var first = Controller.Player1;
        Play("p1 Lock; p2 Lock");
        Assert.NotSame(first, Controller.Player1);
        Assert.Equal(new Vector3(-2, 2, 0), Controller.Player1.transform.position);
        // The failed check leaves one of the two life icons and puts the new pair back at the
        // first spawn point.
        Assert.Single(level.Icons, i => i != null);

        // Setting the level to 1 gives the later check, that game over resets it to 0, something
        // to catch.
        GameManager.CurrentLevel = 1;
        Play("", "p1 Lock; p2 Lock");
        Assert.Null(GameObject.Find("GameOverAnimation"));
        Play("", "p1 Lock; p2 Lock");
        Assert.DoesNotContain(level.Icons, i => i != null);
        Assert.NotNull(GameObject.Find("GameOverAnimation"));
        Play("wait 4");
        Assert.Equal(4, Engine.Current);
        Assert.Equal(0, GameManager.CurrentLevel);
    }

    [Fact]
    public void MusicLoopsUnlessPlayedOnceAndRestartsOnlyWhenAsked()
    {
        // 44100 samples at 44100 Hz make a one-second clip; the second identical call prints
        // nothing because the clip is already assigned, and restart with playOnce prints it once
        // as not looped.
        var clip = AudioClip.Create("Song", 44100, 1, 44100, false);
        AudioController.instance.PlayMusic(clip, false, false);
        AudioController.instance.PlayMusic(clip, false, false);
        Assert.Equal(1, Count("[audio] Song (looped)"));
        AudioController.instance.PlayMusic(clip, true, true);
        Assert.Equal(1, Count("[audio] Song (once)"));
    }

    [Fact]
    public void APersistentSingletonSurvivesSceneLoadsAndItsDuplicatesAreDestroyed()
    {
        var kept = AudioController.instance;
        Play("key A", "");
        Assert.Same(kept, AudioController.instance);
        // Only one AudioController may be live after the scene load, and it is the same instance
        // as before.
        Assert.Single(Engine.Objects, g => g.name == "AudioController");
        Assert.Same(Object.FindObjectOfType<GameManager>(), GameManager.instance);
    }

    [Fact]
    public void TheTitlePulsesWithTheSineOfTime()
    {
        Play("", "");
        // The expected scale is computed from Time.time at the moment of the check and compared to
        // five decimals.
        Assert.Equal(1 + Mathf.Sin(Time.time * 2) * 0.1f, GameObject.Find("Title").transform.localScale.x, 5);
    }
}
