/*
 * Drives the gameplay player prefab through screen taps and holds on a built water scene, and
 * checks its movement, jumps, spins, dives, obstacle reactions and points. Every test calls Begin
 * first, which builds the cameras, water and player, sets the game state and registers an Observer
 * that appends each event name to the shared events list. Pointer, Tap and Until advance the
 * engine one frame at a time, and Points reads a maneuver's score back from the floating TextMesh
 * it leaves, so assertions check the game's own output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The player as the gameplay scene builds it (its prefab), on a water like the world's, driven by
/// taps through the game's own input and maneuver code.
/// </summary>
public class PlayerTests : EngineTest
{
    /// <summary>
    /// Set by Begin and read by X and Y; null until Begin runs.
    /// </summary>
    PlayerController player;
    /// <summary>
    /// Filled by the Observer that Begin registers, in the order events arrive.
    /// </summary>
    readonly List<string> events = new List<string>();

    class Observer : IEventObserver
    {
        public List<string> Names;
        public void ReceiveEvent(string eventName, float eventValue) { Names.Add(eventName); }
    }

    /// <summary>Cameras, water and the player are built.</summary>
    PlayerController Begin(GameState state = GameState.Play)
    {
        new GameObject("Main Camera") { tag = Tags.MainCamera }.AddComponent<Camera>();
        new GameObject("GUI Camera") { tag = Tags.GUICamera, layer = LayerMask.NameToLayer(Layers.GUI) }.AddComponent<Camera>();
        // The water's top at y 0, as PrefabsSpecifics places things on it.
        var water = new GameObject("Water") { tag = Tags.Water };
        // A box centred at y -10 with height 20 spans y -20 to 0.
        water.transform.position = new Vector3(0, -10, 0);
        water.AddComponent<BoxCollider2D>().size = new Vector2(10000, 20);
        water.collider2D.isTrigger = true;
        water.AddComponent<WaterController>();
        SelveFenUtils.InstantiatePrefab(Resources.Load<GameObject>("Prefabs/Gameplay/Player/Player"), Vector3.zero);
        GameManager.Instance.isOnTutorial = false;
        GameManager.Instance.GameState = state;
        EventTracker.Instance.AddObserver(new Observer { Names = events });
        return player = GameManager.Instance.GetPlayer().GetComponent<PlayerController>();
    }

    static GameObject Obstacle(string name, string tag, float x, float y, float width, float height)
    {
        // Obstacles go on the Platforms_Default layer; the bomb, ring and pole tests move theirs
        // back to layer 0.
        var go = new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer(Layers.Platforms_Default) };
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    static void Pointer(bool down)
    {
        // The pointer is always at the same screen point, and each change gets its own frame, so
        // press and release are seen separately.
        Input.SetPointer(new Vector3(640, 360, 0), down);
        EngineLoop.Step();
    }

    static void Tap() { Pointer(true); Pointer(false); }

    static void Until(Func<bool> condition, float seconds = 5f)
    {
        // Steps up to seconds * 30 frames, e.g. 150 for the default 5 s, and stops early once the
        // condition holds; the final assert fails the test if it never did.
        for (int i = 0; i < seconds * 30 && !condition(); i++) EngineLoop.Step();
        Assert.True(condition());
    }

    float X { get { return player.transform.position.x; } }
    float Y { get { return player.transform.position.y; } }

    static int Points(string maneuver)
    {
        TextMesh text = UnityEngine.Object.FindObjectsOfType<TextMesh>().FirstOrDefault(t => t.text.Contains(maneuver + " +"));
        // Reads the number after " +": for "Spinning +10", IndexOf finds 8 and Substring(10) gives
        // "10". With no matching text, it returns 0.
        return text == null ? 0 : int.Parse(text.text.Substring(text.text.IndexOf(" +") + 2));
    }

    [Fact]
    public void FloatsStillUntilTheRunThenRunsRightFasterOnAHeadStart()
    {
        Begin(GameState.MainMenu);
        Run(1f);
        GameManager.Instance.GameState = GameState.Play;
        GameManager.Instance.InitialCountdown = true;
        Run(1f);
        // While the countdown runs, the player holds at x 0 on the water, ready to jump.
        Assert.Equal(0f, X, 3);
        Assert.True(player.isOnWater && player.canJump);
        Assert.Equal(0f, Y);

        GameManager.Instance.InitialCountdown = false;
        Run(2f);
        // Once the countdown ends, the run speed is 4.
        Assert.Equal(4f, player.rigidbody2D.velocity.x, 3);
        Assert.True(player.GetComponentInChildren<WaterSprayController>().GetComponent<Animator>().GetBool("IsOnWater"));

        // As the home menu does it: the head start's coin run takes the level's place.
        player.SendMessage("BeginHeadStartSpeed");
        player.transform.parent.BroadcastMessage("ShowTrail");
        LevelChunksManager.Instance.RemoveChunksAndAddHeadStart();
        TrailRenderer trail = player.GetComponentInChildren<TrailRenderer>();
        // On the head start the speed is 12 with a visible trail; 2.5 seconds later it is back to
        // 4, the trail is off and the player is still on the water's top.
        Run(4f);
        Assert.Equal(12f, player.rigidbody2D.velocity.x, 3);
        Assert.True(trail.time > 0);
        Run(2.5f);
        Assert.Equal(4f, player.rigidbody2D.velocity.x, 3);
        Assert.Equal(0f, trail.time);
        Assert.Equal(0f, Y);
    }

    [Fact]
    public void TapJumpsAndASecondTapInTheAirSpinsScoredWithAFloatingText()
    {
        Begin();
        Run(0.5f);
        Tap();
        // The first tap jumps: the player gains upward speed, leaves the water and can't jump
        // again.
        Assert.True(player.rigidbody2D.velocity.y > 0 && !player.canJump && !player.isOnWater);
        Assert.False(player.GetComponentInChildren<WaterSprayController>().GetComponent<Animator>().GetBool("IsOnWater"));

        Run(0.3f);
        // A second tap in the air starts a double-jump spin.
        Tap();
        Assert.True(player.isRolling && player.isDoubleJumping);
        Assert.Contains(Constants.Events.SpinStarted, events);
        int scoreBefore = ScoreManager.Instance.totalScore;
        // The spin is scored when the player lands and can jump again.
        Until(() => player.canJump);

        int spin = Points("Spinning");
        Assert.True(spin > 0);
        Assert.False(player.isRolling);
        Assert.True(ScoreManager.Instance.totalScore >= scoreBefore + spin);
        Assert.True(EventTracker.Instance.VerifyEvent(Constants.Events.PointsInASpin) >= spin);

        // Carried far by a head start, a spin reaches the Good tier, counted once when it lands.
        player.SendMessage("BeginHeadStartSpeed");
        Run(1f);
        Tap();
        Run(0.2f);
        Tap();
        Until(() => player.canJump);
        Assert.Equal(1, ScoreManager.Instance.totalGoodTouchdowns);
    }

    [Fact]
    public void HoldDivesUnderTheWaterAndAnUnderwaterSpinDeepDownScoresOnceTheWaterLiftsThePlayerBack()
    {
        Begin();
        Run(0.5f);
        // Holding the pointer down starts a dive: the player is still on the water 0.1 s in and
        // under it within 0.3 s more.
        Pointer(true);
        Run(0.1f);
        Assert.True(player.isOnWater);
        Until(() => player.isUnderWater, 0.3f);
        ParticleSystem bubbles = player.GetComponentInChildren<JalremexOnDiveTrailController>().particleSystem;
        // Bubble particles are emitted once the dive passes y -3.2.
        Until(() => Y < -3.2f);
        Assert.True(bubbles.emissionRate > 0);

        Pointer(false);
        // A tap while under water spins without counting as a double jump.
        Tap();
        Assert.True(player.isRolling && !player.isDoubleJumping);
        Until(() => Y > 0);
        Until(() => player.canJump);
        // Both the deep dive and the underwater spin are scored only after the player rises above
        // y 0 and lands.
        Assert.True(Points("Deeper Underwater Diving") > 0);
        Assert.True(Points("Underwater Spinning") > 0);
    }

    [Fact]
    public void AHeldDiveStaysAtItsDepthAndTheReleaseBringsThePlayerBackUp()
    {
        Begin();
        Run(0.5f);
        Pointer(true);
        Run(25f);
        Assert.True(player.isUnderWater);
        // After a 25 s hold, the player settles between y -4.1 and -3.9 instead of sinking
        // further.
        Assert.InRange(Y, -4.1f, -3.9f);

        Pointer(false);
        Until(() => player.isOnWater);
    }

    [Fact]
    public void TrackersSeeASpinningJumpOverAnIslandAndItScoresItsBonus()
    {
        Begin();
        // The island spans x 6.5 to 9.5 and y -1.5 to 0.5; the jump starts past x 4.5 and the spin
        // above y 1.5.
        GameObject island = Obstacle("Island", Tags.Obstacle_Island, 8, -0.5f, 3, 2);
        Until(() => X > 4.5f);
        Tap();
        Until(() => Y > 1.5f);
        Tap();
        Until(() => player.canJump);

        // Landing past x 9.5 on the water counts one JumpOverIsland and pays a 10 point bonus.
        Assert.True(X > island.collider2D.bounds.max.x && player.isOnWater);
        Assert.Equal(1f, EventTracker.Instance.VerifyEvent(Constants.Events.JumpOverIsland));
        Assert.Equal(10, Points("Spinning Over Island"));
    }

    [Fact]
    public void AnIslandSideStopsAndTumblesThePlayerUntilItJumpsOntoIt()
    {
        Begin();
        // The island spans x 3 to 9 and y -1 to 1, so the player running at y 0 meets its side.
        GameObject island = Obstacle("Island", Tags.Obstacle_Island, 6, 0, 6, 2);
        Until(() => player.isTumbling);
        Assert.Contains(Constants.Events.StumblingMovement, events);
        Tap();
        Assert.True(player.isOnWater);

        Run(1.5f);
        Assert.False(player.isTumbling);
        Assert.True(X < island.collider2D.bounds.min.x);
        // After the tumble ends, still left of x 3, a tap jumps onto the island and the player
        // lands on its top at y 1.
        Tap();
        Until(() => player.isOnPlatform);
        Assert.Equal(island.collider2D.bounds.max.y, Y, 3);
    }

    [Fact]
    public void ASpinPaysThePlatformBonusOnlyWhenItLandsOnAPlatform()
    {
        Begin();
        // The platform spans x 16 to 24 and y 2.25 to 2.75; the first spin lands on the water and
        // pays no platform bonus.
        Obstacle("Platform", Tags.Obstacle_Platform, 20, 2.5f, 8, 0.5f);
        Run(0.2f);
        Tap();
        Run(0.5f);
        Tap();
        Until(() => player.canJump);
        Assert.True(player.isOnWater && Points("Spinning") > 0);
        Assert.Equal(0, Points("Landing on Platform"));

        Until(() => X > 11f);
        Tap();
        // The second spin starts once the vertical speed drops to 0 or below, and landing on the
        // platform pays 60.
        Until(() => player.rigidbody2D.velocity.y <= 0);
        Tap();
        Until(() => player.canJump);
        Assert.True(player.isOnPlatform);
        Assert.Equal(60, Points("Landing on Platform"));
    }

    [Fact]
    public void TapsDoNotJumpWhileInputIsBlockedOnASpriteButtonOrOutsideARun()
    {
        Begin(GameState.MainMenu);
        Run(0.5f);
        Tap();
        Assert.True(player.isOnWater);

        GameManager.Instance.GameState = GameState.Play;
        player.SendMessage("BlockPlayerInput");
        Tap();
        Assert.True(player.isOnWater);

        player.SendMessage("EnablePlayerInput");
        // While a GUI-layer sprite button is active and the GUI camera has a GUILayerManager, the
        // tap leaves the player on the water; once the button is deactivated, the same tap jumps.
        GameObject.FindGameObjectWithTag(Tags.GUICamera).AddComponent<GUILayerManager>();
        var button = new GameObject("PauseButton") { tag = Tags.SpriteButton, layer = LayerMask.NameToLayer(Layers.GUI) };
        button.AddComponent<BoxCollider2D>();
        button.AddComponent<SpriteRenderer>();
        button.AddComponent<SpriteButton>();
        Tap();
        Assert.True(player.isOnWater);

        button.SetActive(false);
        Tap();
        Assert.False(player.isOnWater);
    }

    [Fact]
    public void HittingABombEndsTheRunAsDeathByBomb()
    {
        Begin();
        // The bomb spans x 2.7 to 3.3 around y 0.3, in the player's path; hitting it pauses the
        // game with time scale 0 and darkens the player to (0.1, 0.1, 0.1).
        Obstacle("Bomb", Tags.Obstacle_Bomb, 3, 0.3f, 0.6f, 0.6f).layer = 0;
        Until(() => Time.timeScale == 0);
        Assert.Equal(GameState.Pause, GameManager.Instance.GameState);
        Color black = new Color(0.1f, 0.1f, 0.1f, 1f);
        Assert.Equal(black, GameManager.Instance.GetPlayerRenderer().material.GetColor("_Color"));
    }

    [Fact]
    public void ARampLaunchesThePlayerThroughASpeedRingAndASpinAfterItIsTracked()
    {
        Begin();
        // The ramp spans x 4 to 8 and y 0 to 1; the ring at x 11 spans y 3.5 to 5.5, on layer 0.
        Obstacle("Ramp", Tags.Obstacle_Ramp, 6, 0.5f, 4, 1);
        Obstacle("BonusRing", Tags.Untagged, 11, 4.5f, 0.5f, 2).layer = 0;
        Until(() => player.isOnPlatform);
        Until(() => !player.isOnPlatform);
        Assert.True(player.rigidbody2D.velocity.y > 8);
        Run(0.4f);
        Tap();
        Until(() => player.canJump);

        Assert.Equal(1f, EventTracker.Instance.VerifyEvent(Constants.Events.JumpOverRamp));
        Assert.Equal(1f, EventTracker.Instance.VerifyEvent(Constants.Events.JumpThroughRingSpeed));
        Assert.True(EventTracker.Instance.VerifyEvent(Constants.Events.SpinAfterJumpOverRamp) > 0);
        // Math.Max keeps the highest value seen across frames, and the single & evaluates both
        // Points calls every frame instead of stopping at the first false.
        int ring = 0, ramp = 0;
        // The ramp is seen by the trackers' tick, after the maneuvers' Update of that frame.
        Until(() => (ring = Math.Max(ring, Points("Speed Ring Bonus"))) > 0 & (ramp = Math.Max(ramp, Points("Ramp Jump Bonus"))) > 0, 10f);
        Assert.Equal(3, ring);
        Assert.Equal(2, ramp);

        // Dropped onto another ramp from high above, the player did not jump it.
        Until(() => !player.isTumbling);
        Obstacle("Ramp", Tags.Obstacle_Ramp, X + 10, 0.5f, 4, 1);
        // The new ramp spans X+8 to X+12 and the player is set at X+8.5, 4.5 up; JumpOverRamp
        // stays at 1.
        player.transform.position = new Vector3(X + 8.5f, 4.5f, 0);
        Until(() => player.isOnPlatform);
        Until(() => !player.isOnPlatform);
        Until(() => player.canJump);
        Assert.Equal(1f, EventTracker.Instance.VerifyEvent(Constants.Events.JumpOverRamp));
    }

    [Fact]
    public void TwoTimesScoreDoublesATrickAndATreeHitCancelsOneInRed()
    {
        Begin();
        Run(0.5f);
        Tap();
        Run(0.3f);
        Tap();
        Until(() => player.canJump);
        int single = Points("Spinning");
        Run(3f);

        // With 2x score on, the same spin pays twice the first one.
        CollectiblesManager.Instance.IsUsing2xScore = true;
        Tap();
        Run(0.3f);
        Tap();
        Until(() => player.canJump);
        Assert.Equal(2 * single, Points("Spinning"));
        Run(3f);

        float spinPoints = EventTracker.Instance.VerifyEvent(Constants.Events.PointsInASpin);
        Tap();
        Run(0.3f);
        Tap();
        // A pole 6 tall is set 4 ahead at the player's height, on layer 0; hitting it counts one
        // HitTree and tumbles the player.
        Obstacle("Pole", Tags.Untagged, X + 4f, Y, 0.5f, 6).layer = 0;
        Until(() => player.isTumbling);
        Assert.Equal(1f, EventTracker.Instance.VerifyEvent(Constants.Events.HitTree));
        Run(0.4f);
        // Exactly one Spinning text shows, tinted with green below 0.9, and the cancelled spin
        // adds nothing to PointsInASpin.
        TextMesh cancelled = UnityEngine.Object.FindObjectsOfType<TextMesh>().Single(t => t.text.StartsWith("Spinning"));
        Assert.True(cancelled.color.g < 0.9f);
        Until(() => player.canJump);
        Assert.Equal(spinPoints, EventTracker.Instance.VerifyEvent(Constants.Events.PointsInASpin));
    }
}
