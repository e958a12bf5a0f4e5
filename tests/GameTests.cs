/*
 * Each test drives the scene that the example builds through Program.Play, then reads the objects
 * in play, the last frame's GUI lines, the static counters of GameController and the saved prefs.
 * Before every test the constructor resets the static shield and brake counts, reloads the scene
 * and plays 70 frames, so the field and the first apple are in place. Most tests then call Begin
 * to start a round. Between frames a test may set controller fields or move objects to stage a
 * pickup or a crash, then play one frame to see what follows.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The "Game" scene as the example builds it, played as the example plays it; one class, since the engine's state is shared.
public class GameTests {
    /// <summary>
    /// This is read anew on each use, so after a reload it gives whatever GameController.me holds
    /// then.
    /// </summary>
    private static GameController Game { get { return GameController.me; } }
    private static Transform Player { get { return Game.transform; } }
    private static string Shown { get { return string.Join("\n", GUI.lines); } }

    /// <summary>
    /// The counters are static and survive Load, so they are reset here. Load runs BuildGame only
    /// at the end of its frame, so the 70 frames that follow are what let Awake and Start run and
    /// put the 64 field pieces and the apple in play.
    /// </summary>
    public GameTests() {
        GameController.nShields = 0;
        GameController.nBrake = 0;
        Program.Load();
        Program.Play("70");
    }

    /// <summary>
    /// Only active objects count, so the inactive prefabs and an eaten apple, which is set
    /// inactive, are left out.
    /// </summary>
    private static GameObject[] InPlay(string name) { return Engine.objects.Where(o => o.name == name && o.active).ToArray(); }

    /// <summary>
    /// Takes the first box line, whose number follows "Score: ". For example, "Pickups got:
    /// 0\nSpeed: 0\nScore: 0" gives 0.
    /// </summary>
    private static float Score() { return float.Parse(GUI.lines[0].Split("Score: ")[1]); }

    /// <summary>
    /// Space is held for one frame only, which gives a single key-down. The 200 frames that follow,
    /// with nothing held, last 4 seconds of Time.time at 0.02 s each.
    /// </summary>
    private static void Begin() {
        Program.Play("space");
        Program.Play("200");
    }

    // A frame in which Unity ran no physics step: the player's FixedUpdate does not see it.
    private static void WithNoPhysicsStep(string line) {
        // With the controller disabled, the engine sends it no message that frame, while every
        // other behaviour still runs.
        Game.enabled = false;
        Program.Play(line);
        Game.enabled = true;
    }

    // Just short of it, so the ray of the next step reaches it.
    private static void Face(Transform target) {
        // Backs the player off along its own forward. For a target of x scale 1, that puts the
        // player 1.2 from the target's centre, which is 0.2 more than the two radii of 0.5 add up
        // to.
        Player.position = target.position - Player.forward * (target.localScale.x / 2 + 0.7f);
    }

    [Fact]
    public void LoadBuildsTheFieldPlacesAnAppleAndWaits() {
        Assert.Equal(64, InPlay("Field Piece(Clone)").Length);
        Assert.Single(InPlay("Apple(Clone)"));
        // The powerup is placed at random, so there may be none or one.
        Assert.InRange(InPlay("Brakes Powerup(Clone)").Length + InPlay("Shield Powerup(Clone)").Length, 0, 1);
        Assert.Equal("Pickups got: 0\nSpeed: 0\nScore: 0", GUI.lines[0]);
        Assert.Contains("[Begin! (space)]", GUI.lines);
        Assert.StartsWith("High score: ", GUI.lines.Last());
        // Without space the round has not begun, so 100 more frames leave the speed at 0.
        Program.Play("100");
        Assert.Equal(0, Game.speed);
    }

    [Fact]
    public void SpaceBeginsTheClockAndTheSpeedRisesToStartingSpeed() {
        Begin();
        Assert.Contains("Time: 56", Shown);
        Assert.Equal(Game.startingSpeed, Game.speed);
    }

    [Fact]
    public void ThePlayerFliesForwardTheMouseTurnsItAndAAndDRollIt() {
        Begin();
        WithNoPhysicsStep("a");
        // The game never sees the first frame with a held. In this frame a is held but is no
        // longer newly pressed, and the roll must still read 0.
        Program.Play("a");
        Assert.Equal(0, Player.eulerAngles.z);
        float z = Player.position.z;
        Program.Play("10 a");
        Assert.True(Player.position.z > z);
        // eulerAngles lie in [0, 360), so a roll of one way reads from 1 to 180. After 60 frames
        // of d the other way, it reads from 180 to 359.
        Assert.InRange(Player.eulerAngles.z, 1, 180);
        Program.Play("60 d");
        Assert.InRange(Player.eulerAngles.z, 180, 359);
        // Ten frames with Mouse X at 20 must turn the forward away from +z.
        Program.Play("10 x=20");
        Assert.True(Player.forward.z < 0.99f);
    }

    [Fact]
    public void TheTailIsLaidWithTheFirstPieceMarkedAndPiecesSizedBySpeed() {
        Begin();
        GameObject[] tail = InPlay("Tail Piece(Clone)");
        Assert.InRange(tail.Length, 10, 20);
        Assert.Same(Game.firstTailMat, tail[0].renderer.sharedMaterial);
        Assert.True(tail[0].transform.localScale.x > 1);
        // The last piece laid has scale 1, checked to three decimal places.
        Assert.Equal(1, tail.Last().transform.localScale.x, 3);
    }

    [Fact]
    public void AnAppleCountsPlacesAnotherSpeedsUpAndFlashes() {
        Begin();
        GameObject apple = InPlay("Apple(Clone)")[0];
        // The apple is a trigger, so overlapping the player in the next frame fires
        // OnTriggerEnter.
        apple.transform.position = Player.position;
        Program.Play("1");
        Assert.False(apple.active);
        Assert.Equal(0.4f, apple.renderer.sharedMaterial.color.a);
        Assert.Single(InPlay("Apple(Clone)"));
        Assert.StartsWith("Pickups got: 1", Shown);
        // Of the four flash colours, only the first and the last have a red of 1.
        Assert.Equal(1, InPlay("Flash Plane")[0].renderer.sharedMaterial.color.r);
        Assert.NotEqual("High score: 0", GUI.lines.Last());
        Program.Play("100");
        Assert.Equal(Game.startingSpeed + Game.pickupSpeedIncrease, Game.speed, 3);
    }

    [Fact]
    public void GreenGivesABrakeAndBlueAShield() {
        Begin();
        foreach(GameObject powerup in Game.powerupPrefabs)
            UnityEngine.Object.Instantiate(powerup, Player.position, Quaternion.identity);
        Program.Play("1");
        Assert.Contains("Shields: 1\nBrakes (S): 1", Shown);
    }

    [Theory]
    [InlineData(SpeedControl.PickupsAccelerate)]
    [InlineData(SpeedControl.PlayerControlled)]
    public void HoldingSBrakesWhileBrakesLastMarksTheTailAndTheSpeedComesBack(SpeedControl speedControl) {
        Game.speedControl = speedControl;
        Game.speed = Game.startingSpeed;
        Begin();
        GameController.nBrake = 2;
        // With two brakes, twenty frames of s must bring the speed to 0.
        Program.Play("20 s");
        Assert.Equal(0, Game.speed);
        Assert.Contains(InPlay("Tail Piece(Clone)"), piece => piece.renderer.sharedMaterial == Game.brakesTailMat);
        Program.Play("200");
        Assert.Equal(Game.startingSpeed, Game.speed);
        GameController.nBrake = 1;
        // With one brake left, s is held for 5 frames and then let go in a frame the game never
        // sees, so the game misses the key-up. The speed must still come back.
        Program.Play("5 s");
        WithNoPhysicsStep("1");
        Program.Play("200");
        Assert.Equal(Game.startingSpeed, Game.speed);
    }

    [Fact]
    public void AShieldCrashesThroughTheBlockAheadAndLeavesEventMarkers() {
        Begin();
        GameController.nShields = 1;
        // InPlay keeps creation order, so this is the oldest field piece.
        Face(InPlay("Field Piece(Clone)")[0].transform);
        Program.Play("1");
        Assert.Equal(63, InPlay("Field Piece(Clone)").Length);
        Assert.Equal(0, GameController.nShields);
        Assert.Contains(Engine.objects, o => o.name == "Block Destroyed Event(Clone)");
        Assert.Contains(Engine.objects, o => o.name == "Shield Event(Clone)");
        Assert.DoesNotContain("Crashed", GUI.lines);
    }

    [Theory]
    [InlineData("Field Piece(Clone)", "Crashed")]
    [InlineData("Tail Piece(Clone)", "Success")]
    public void WithNoShieldABlockCrashesAndTheFirstTailBlockClosesTheLoop(string ahead, string ending) {
        Begin();
        // Index 0 is the oldest piece in play, so for the tail it is the first piece laid.
        Face(InPlay(ahead)[0].transform);
        Program.Play("1");
        Assert.Equal(ending, GUI.lines.Last());
    }

    [Fact]
    public void TheRoundEndsAsTimeUpWhenGameLengthRunsOut() {
        Begin();
        // At 0.02 s a frame, 2790 frames are 55.8 s and 20 more bring it to 56.2 s. The round must
        // end between the two.
        Program.Play("2790");
        Assert.DoesNotContain("TimeUp", GUI.lines);
        Program.Play("20");
        Assert.Equal("TimeUp", GUI.lines.Last());
    }

    [Fact]
    public void LettingGoOfSpaceAfterTheFirstSecondGivesUp() {
        Begin();
        // Space is held for 1.2 s and let go in the frame after.
        Program.Play("60 space");
        Program.Play("1");
        Assert.Equal("GiveUp", GUI.lines.Last());
    }

    [Fact]
    public void TheScoreGrowsWhileTheRoundIsOnRisesWithAnAppleAndACrashHalvesIt() {
        Begin();
        float begun = Score();
        Program.Play("50");
        Assert.True(Score() > begun);
        float before = Score();
        InPlay("Apple(Clone)")[0].transform.position = Player.position;
        Program.Play("2");
        // The apple adds 1. The two frames of time add at most 0.1 more.
        Assert.InRange(Score() - before, 1, 1.1f);
        float last = Score();
        Face(InPlay("Field Piece(Clone)")[0].transform);
        Program.Play("1");
        Assert.Equal("Crashed", GUI.lines.Last());
        Assert.InRange(Score(), last / 2 - 0.01f, last / 2 + 0.01f);
    }

    [Fact]
    public void TheEndShowsTheFieldAroundTheMouseTheMarkersAndSavesTheHighScore() {
        Begin();
        GameObject apple = InPlay("Apple(Clone)")[0];
        apple.transform.position = Player.position;
        Program.Play("1");
        Face(InPlay("Field Piece(Clone)")[0].transform);
        Program.Play("1");
        Assert.True(apple.active);
        Assert.False(InPlay("Flash Plane").Any());
        Vector3 before = Player.position;
        // Two frames with Mouse X at 1 must move the player, who stays 5 from (25, 25, 25).
        Program.Play("2 x=1");
        Vector3 fromCenter = Player.position - new Vector3(25, 25, 25);
        Assert.Equal(5, MathF.Sqrt(fromCenter.x * fromCenter.x + fromCenter.y * fromCenter.y + fromCenter.z * fromCenter.z), 3);
        Assert.NotEqual(before.x, Player.position.x);

        // The prefs file lives in the current folder, so the score stays saved across tests and
        // runs.
        int saved = PlayerPrefs.GetInt(PlayerPrefsData.highScore);
        Assert.True(saved >= 1);
        Program.Load();
        Program.Play("1");
        Assert.Equal("High score: " + saved, GUI.lines.Last());
    }

    [Fact]
    public void SpaceAfterARoundLoadsTheGameAgain() {
        Begin();
        Program.Play("60 space");
        Program.Play("1");
        // Space after the round ends loads the level, which is rebuilt at the end of this frame.
        // The next frame runs the new controller, which Game then reads.
        Program.Play("space");
        Program.Play("1");
        Assert.Contains("[Begin! (space)]", GUI.lines);
        Assert.Equal(0, Game.speed);
    }

    [Fact]
    public void HelpOpensAndClosesAndResizeWithSpeedToggles() {
        // A click matches any label that starts with the given text. In the frame of a click,
        // OnGUI runs once to take it and again to draw, so the lines show the state after the
        // click.
        Program.Play("click=Help!");
        Assert.Contains("[X]", GUI.lines);
        Program.Play("click=X");
        Assert.Contains("[Help!]", GUI.lines);
        Program.Play("click=Resize");
        Assert.Contains("[ ] Resize with Speed", GUI.lines);
        Program.Play("click=Resize");
        Assert.Contains("[x] Resize with Speed", GUI.lines);
    }

    [Fact]
    public void EscapeQuits() {
        Program.Play("escape");
        Assert.True(Application.quit);
        // quit is static, and Play stops running frames while it is set, so it is cleared for the
        // other tests.
        Application.quit = false;
    }

    [Fact]
    public void APickupPlacedOnABlockSaysSoInTheLog() {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Debug.Log writes to Console, so the output is captured here and restored in finally,
        // even if the frame throws.
        Console.SetOut(log);
        try {
            UnityEngine.Object.Instantiate(Game.applePrefab, InPlay("Field Piece(Clone)")[0].transform.position, Quaternion.identity);
            Program.Play("1");
        }
        finally {
            Console.SetOut(console);
        }
        Assert.Contains("Appeared on some other stuff", log.ToString());
    }
}
