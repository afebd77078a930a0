/*
 * Tests of the gameplay scene, each on a fresh start from EngineTest: Play writes the tutorial
 * flag into the saved settings, loads "GamePlay", steps frames and keeps the scene's
 * PlayerController with a ForceListener on its object. Small helpers then move the player (Put),
 * touch the screen centre (Press), step frames until a condition holds (Until), list the level
 * chunks left to right (Chunks) and take elements from the pool at a spot (FromPool). Tests drive
 * time only through EngineLoop frames and read the results from the score, game and power-up
 * managers, the event tracker and the objects themselves. Play must run first, since every helper
 * but Press reads the player it sets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Storage;
using UnityEngine;
using Xunit;

/// <summary>
/// The run's world: level chunks, elements, background, water, checkpoints, power-ups, head start
/// and tutorial, with the scene's player, placed or pressed on where a test needs it.
/// </summary>
public class WorldTests : EngineTest
{
    /// <summary>Hears the forces the world pushes the player with, beside the player's own code.</summary>
    class ForceListener : MonoBehaviour
    {
        /// <summary>
        /// Grows for the whole test and is only emptied by a test calling Clear, so Last is the
        /// latest force received.
        /// </summary>
        public readonly List<Vector2> Forces = new List<Vector2>();
        /// <summary>
        /// Only appends, so each force heard is kept in arrival order; private, as the world's code
        /// reaches it by this name only.
        /// </summary>
        void AddExternalForce(Vector2 force) { Forces.Add(force); }
    }

    /// <summary>
    /// Null until Play runs; Put and Y fail before it.
    /// </summary>
    PlayerController player;
    /// <summary>
    /// The same list object as the listener's Forces, so a test can read or clear it directly.
    /// </summary>
    List<Vector2> forces;

    float Y { get { return player.transform.position.y; } }

    /// <summary>
    /// The gameplay scene on a fresh save, its objects
    /// started and the game manager's level begun; the scene's player floats at x 0.
    /// </summary>
    void Play(bool tutorialPlayed = true)
    {
        // Read, changed and assigned back through the setter, so the stored settings carry the
        // flag before the scene reads it.
        var settings = GameStorageManager.Instance.Settings;
        settings.HasPlayedTutorial = tutorialPlayed;
        GameStorageManager.Instance.Settings = settings;
        Load("GamePlay");
        // Two frames beyond the one Load already steps; the player is fetched only after them.
        EngineLoop.Step();
        EngineLoop.Step();
        player = GameManager.Instance.GetPlayer().GetComponent<PlayerController>();
        // Added after the scene started, next to the player's own components.
        forces = player.gameObject.AddComponent<ForceListener>().Forces;
    }

    /// <summary>Puts the player, still, at a place.</summary>
    void Put(float x, float y)
    {
        player.transform.position = new Vector3(x, y, 0);
        // Velocity is zeroed too, so motion from before the move does not carry the player off the
        // new spot.
        player.rigidbody2D.velocity = Vector2.zero;
    }

    /// <summary>
    /// The middle of the 1280 x 720 screen; down true holds the touch, false lifts it.
    /// </summary>
    static void Press(bool down) { Input.SetPointer(new Vector3(640, 360, 0), down); }

    static void Until(System.Func<bool> condition)
    {
        // At most 150 frames; the condition is asked once more after the loop, so a timeout fails
        // the test instead of passing.
        for (int i = 0; i < 150 && !condition(); i++) EngineLoop.Step();
        Assert.True(condition());
    }

    static LevelChunkController[] Chunks()
    {
        // Sorted by left edge so index 0 is the leftmost chunk and neighbours in the array are
        // neighbours in the level.
        return Object.FindObjectsOfType<LevelChunkController>().OrderBy(c => c.LeftMargin.position.x).ToArray();
    }

    static GameObject FromPool(string name, float x, float y)
    {
        // No parent is given; the pool places the object at the point.
        return GameElementsPoolManager.Instance.GetObjectOfPrefabType(name, null, new Vector3(x, y, 0));
    }

    [Fact]
    public void ARunStreamsChunksAheadRecyclesThemBehindAndCountsDistanceAndCoins()
    {
        Play();
        LevelChunkController[] chunks = Chunks();
        Assert.Equal(5, chunks.Length);
        // The first chunk starts half a screen width past the right edge of the view (viewport x
        // 1.5).
        Assert.Equal(Camera.main.ViewportToWorldPoint(new Vector3(1.5f, 0, 0)).x, chunks[0].LeftMargin.position.x, 3);
        // Each chunk's left edge meets the previous one's right edge within three decimals: no
        // gaps or overlaps.
        for (int i = 1; i < chunks.Length; i++) Assert.Equal(chunks[i - 1].RightMargin.position.x, chunks[i].LeftMargin.position.x, 3);
        Assert.All(chunks, c => Assert.True(c.transform.childCount > 2));

        // As the menu starts a run the camera follows the player, who touches the first coin, then
        // is carried right over the level at 10 units a second.
        GameManager.Instance.GameState = GameState.Play;
        var follow = Camera.main.GetComponent<SmoothFollowCamera>();
        follow.followTarget = player.gameObject;
        follow.enabled = true;
        Transform coin = chunks[0].GetComponentsInChildren<BasicCoinController>().OrderBy(c => c.transform.position.x).First().transform;
        // Half a unit below the coin, so the player overlaps it on the next frame.
        Put(coin.position.x, coin.position.y - 0.5f);
        EngineLoop.Step();
        for (int i = 0; i < 600; i++)
        {
            // A third of a unit per frame; after 600 frames x is 599 / 3, about 199.7, which the
            // distance check expects between 199 and 200; y 20 keeps the player clear of the
            // level.
            Put(i / 3f, 20);
            EngineLoop.Step();
        }

        Assert.InRange(ScoreManager.Instance.totalDistanceTravelled, 199, 200);
        Assert.True(ScoreManager.Instance.totalCoinsCollected >= 1);
        // Compared with == null, not Assert.Null, because a destroyed engine object compares equal
        // to null while the reference is still set.
        Assert.True(chunks[0] == null);
        LevelChunkController[] now = Chunks();
        Assert.Equal(5, now.Length);
        // The leftmost chunk's right edge is still at or past the left edge of the view, so
        // recycling waits until a chunk is fully behind.
        Assert.True(Camera.main.WorldToViewportPoint(now[0].RightMargin.position).x >= 0);
        Assert.True(now[4].RightMargin.position.x > player.transform.position.x + 20);
    }

    [Fact]
    public void ACheckpointPassedResetsTheClockAndScoresTheTimeLeftOnceButNotInTheTutorial()
    {
        Play();
        // Set low so the checkpoint's reset to 15 is visible.
        GameManager.Instance.RemainingTime = 4;
        SpriteRenderer clock = FromPool("Checkpoint", 0, 0).GetComponentsInChildren<SpriteRenderer>().Single(r => r.name == "Clock");
        // Shown and triggered, the clock's colour is animated from where it is, so it stays near its highlight.
        Run(0.1f);
        // A blue value under 0.5 shows the clock's colour still near its highlight a tenth of a
        // second in.
        Assert.True(clock.material.GetColor("_Color").b < 0.5f);
        Run(0.4f);
        Assert.Equal(15, GameManager.Instance.RemainingTime);
        Assert.Equal(200, ScoreManager.Instance.totalScore);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("RideThroughCheckpoint"));

        // The same checkpoint passed again in the next half second leaves the clock at 2: it
        // triggers once.
        GameManager.Instance.RemainingTime = 2;
        Run(0.5f);
        Assert.Equal(2, GameManager.Instance.RemainingTime);

        // In the tutorial a new checkpoint still sets the clock to 15, but the score stays at 200.
        GameManager.Instance.isOnTutorial = true;
        FromPool("Checkpoint", 0, 0);
        Run(0.5f);
        Assert.Equal(15, GameManager.Instance.RemainingTime);
        Assert.Equal(200, ScoreManager.Instance.totalScore);
    }

    [Fact]
    public void WithTheTwoTimesScoreACheckpointPaysAndShowsTwiceItsPoints()
    {
        Play();
        CollectiblesManager collectibles = CollectiblesManager.Instance;
        // One frame passes before the flag is set, then the checkpoint is drawn from the pool.
        EngineLoop.Step();
        collectibles.IsUsing2xScore = true;
        GameManager.Instance.RemainingTime = 4;
        FromPool("Checkpoint", 0, 0);
        Run(0.5f);
        // Twice the 200 a checkpoint scored with the same 4 seconds left in the test above.
        Assert.Equal(400, ScoreManager.Instance.totalScore);
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "Checkpoint +400");
    }

    [Fact]
    public void AHeadStartReplacesTheChunksWithItsCoinRunThenChainsTheMainChunks()
    {
        Play();
        LevelChunkController[] before = Chunks();
        // Kept before the chunks are removed, so the head start's positions are measured from
        // where the level began.
        float origin = before[0].LeftMargin.position.x;
        LevelChunksManager.Instance.RemoveChunksAndAddHeadStart();
        EngineLoop.Step();

        Assert.All(before, c => Assert.True(c == null));
        LevelChunkController[] chunks = Chunks();
        Assert.Equal(6, chunks.Length);
        float[] coins = chunks[0].GetComponentsInChildren<BasicCoinController>().Select(c => c.transform.position.x - origin).OrderBy(x => x).ToArray();
        // Twenty coins three units apart from 2: 2, 5, 8 up to 59.
        Assert.Equal(Enumerable.Range(0, 20).Select(i => 2f + 3 * i), coins);
        // The head start run is 60 units wide: the first main chunk starts at origin plus 60.
        Assert.Equal(origin + 60, chunks[1].LeftMargin.position.x, 3);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("HeadStartUsed"));
    }

    [Fact]
    public void TheFirstRunIsTheTutorialItsStepsAdvanceByDistanceThenRandomGenerationStarts()
    {
        Play(tutorialPlayed: false);
        Assert.True(GameManager.Instance.isOnTutorial);
        LevelChunkController tutorial = Assert.Single(Chunks());
        // The tutorial is one chunk 260 units wide.
        Assert.Equal(260, tutorial.RightMargin.position.x - tutorial.LeftMargin.position.x, 3);

        // The player, not running, is put past each step's distance (clear of the tutorial's bombs).
        TutorialManager.Instance.StartTutorial();
        // Time for the first step's text to appear after the tutorial starts.
        Run(6.2f);
        // Each step's text paired with the x the player is put at to pass it.
        var steps = new[] { ("Tap to jump", 51f), ("You can jump\nin midair", 107f), ("Tap and hold\nto dive", 174f), ("This is your\ntime clock", 197f), ("Reset it with\ncheckpoints", 248f) };
        foreach (var (text, x) in steps)
        {
            Assert.Equal(text, Assert.Single(Object.FindObjectsOfType<TutorialText>()).GetComponentInChildren<TextMesh>().text);
            Assert.False(GameStorageManager.Instance.Settings.HasPlayedTutorial);
            Put(x, 0.5f);
            // Four seconds per step for the next text to replace the one checked.
            Run(4);
        }

        Assert.Equal(TutorialStateEnum.End, TutorialManager.Instance.TutorialState);
        Assert.True(GameStorageManager.Instance.Settings.HasPlayedTutorial);
        Assert.False(GameManager.Instance.isOnTutorial);
        Assert.True(tutorial == null);
        // After the tutorial, the usual five chunks are streamed.
        Assert.Equal(5, Chunks().Length);
    }

    [Fact]
    public void SandbanksAndIslandsStandOutOfTheWaterAndStopARunnerThatDoesNotJump()
    {
        Play();
        GameManager.Instance.GameState = GameState.Play;
        // Set at its height on the water from PrefabOnWaterPosY; the collider bounds are read for
        // the position checks.
        Bounds sandbank = FromPool("Island_Short", 4, PrefabsSpecifics.PrefabOnWaterPosY("Island_Short")).collider2D.bounds;
        Bounds island = FromPool("Island", 14, PrefabsSpecifics.PrefabOnWaterPosY("Island")).collider2D.bounds;
        Until(() => player.isTumbling);
        // The tumble starts before the player's x reaches the sandbank's left edge.
        Assert.True(player.transform.position.x < sandbank.min.x);

        Until(() => !player.isTumbling);
        // Restarted one unit past the sandbank's right edge, so only the island lies ahead.
        Put(sandbank.max.x + 1, 0);
        Until(() => player.isTumbling);
        Assert.True(player.transform.position.x < island.min.x);
        // Neither jump event is counted: the sum of both must be 0.
        Assert.Equal(0, EventTracker.Instance.VerifyEvent(Constants.Events.JumpOverIsland) + EventTracker.Instance.VerifyEvent(Constants.Events.JumpOverSandBanks));
    }

    [Fact]
    public void TheGeneratorKeepsToTheDifficultyOfTheDistanceAndPutsACheckpointWithinEachBudget()
    {
        Play();
        // Builds chunk data whose width is the right margin's x, with a checkpoint element when
        // asked.
        LevelChunkData Chunk(int difficulty, float width, bool checkpoint = false)
        {
            var elements = new ArrayList();
            if (checkpoint) elements.Add(new GameElementData { prefabPath = "Prefabs/Gameplay/GameElements/Obstacles/Bonus/Checkpoint", position = Vector3.right });
            return new LevelChunkData { difficultyLevel = difficulty, rightMargin = Vector3.right * width, gameElements = elements };
        }
        LevelChunkData cp = Chunk(0, 16, true);
        // Four plain chunks of difficulty 0, 1, 5 and 9 plus the 16-wide checkpoint chunk.
        var generation = new ChunkGenerationByDifficulty(new[] { Chunk(0, 20), Chunk(1, 20), Chunk(5, 20), Chunk(9, 20), cp });
        generation.PreGenerated();
        // 200 picks, enough to reach every difficulty.
        LevelChunkData[] picked = Enumerable.Range(0, 200).Select(i => generation.GetChunk()).ToArray();

        // A power-up-free start favours difficulty 0 once; two widths of 20 use up the 60-unit budget.
        Assert.Equal(new[] { 0, 1 }, picked.Take(2).Select(c => c.difficultyLevel));
        Assert.Same(cp, picked[2]);
        // One letter per pick: C for the checkpoint chunk, o for any other.
        string runs = string.Concat(picked.Select(c => c == cp ? 'C' : 'o'));
        // No three plain chunks in a row: at most two 20-wide chunks between checkpoints.
        Assert.DoesNotContain("ooo", runs);
        int[] levels = picked.Where(c => c != cp && c.difficultyLevel > 0).Select(c => c.difficultyLevel).ToArray();
        // Past the start, difficulties above 0 never go down: the sorted list equals the picked
        // order.
        Assert.Equal(levels.OrderBy(l => l), levels);
        Assert.Equal(new[] { 1, 5, 9 }, levels.Distinct());

        // A playlist plays its chunks in order from the first, then wraps.
        var playlist = new ChunkGenerationFromPlaylist(new[] { cp, picked[0] });
        Assert.Equal(new[] { cp, picked[0], cp }, Enumerable.Range(0, 3).Select(i => playlist.GetChunk()));
    }

    [Fact]
    public void TheTutorialsOnlyChunkPassedOutOfViewIsFollowedByAnother()
    {
        Play(false);
        LevelChunkController chunk = Assert.Single(Chunks());
        float right = chunk.RightMargin.position.x;
        // The view is moved 50 units past the chunk's right edge, so the chunk is out of view.
        Camera.main.transform.position = new Vector3(right + 50, 0, Camera.main.transform.position.z);
        EngineLoop.Step();
        // The one chunk left starts where the old one ended.
        Assert.Equal(right, Assert.Single(Chunks()).LeftMargin.position.x, 3);
    }

    [Fact]
    public void PowerUpsTouchedTakeEffectUntilTheirTimeIsUp()
    {
        Play();
        // At x 1.2 the coin is out of the player's reach without a power-up.
        GameObject near = FromPool("Coin", 1.2f, 0.5f);
        Run(0.5f);
        Assert.Equal(0, ScoreManager.Instance.totalCoinsCollected);

        // A magnet widens the pull: the coin slides to the player and counts.
        GameObject magnet = FromPool("PowerUp_Magnet", 0, 0.5f);
        Run(0.1f);
        Assert.Same(magnet, PowerUpsManager.Instance.GetCurrentActivePowerUp());
        Assert.False(magnet.activeSelf);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("MagnetActive"));
        Run(1.5f);
        Assert.Equal(1, ScoreManager.Instance.totalCoinsCollected);
        // The coin has moved left from 1.2 toward the player.
        Assert.True(near.transform.position.x < 1.1f);

        // Double coins replace the magnet: a coin out of the default reach stays, one touched counts two.
        FromPool("PowerUp_DoubleCoins", 0, 0.5f);
        Run(0.1f);
        // The replaced magnet is back under the pool manager's object.
        Assert.Same(GameElementsPoolManager.Instance.transform, magnet.transform.parent);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("MagnetDeactived"));
        GameObject far = FromPool("Coin", 1.2f, 0.5f);
        FromPool("Coin", 0.5f, 0.5f);
        Run(1);
        Assert.Equal(3, ScoreManager.Instance.totalCoinsCollected);
        // The far coin has not moved at all.
        Assert.Equal(new Vector3(1.2f, 0.5f, 0), far.transform.position);

        // The frozen clock stops the clock until its time (10 s at level 0) is up.
        Run(9.5f);
        Assert.Null(PowerUpsManager.Instance.GetCurrentActivePowerUp());
        // Once the double coins are over, a coin no longer counts for their mission.
        float whileDouble = EventTracker.Instance.VerifyEvent("CoinsCollectedWhileDoubleCoinsIsActive");
        FromPool("Coin", 0.5f, 0.5f);
        Run(1);
        Assert.Equal(whileDouble, EventTracker.Instance.VerifyEvent("CoinsCollectedWhileDoubleCoinsIsActive"));
        // The clock is running before the frozen clock is touched.
        GameManager.Instance.RunClock = true;
        FromPool("PowerUp_FrozenClock", 0, 0.5f);
        // Still stopped after 9.5 seconds, running again after 10.1.
        Run(9.5f);
        Assert.False(GameManager.Instance.RunClock);
        Run(0.6f);
        Assert.True(GameManager.Instance.RunClock);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("TimeFreezeDeactivated"));
    }

    /// <summary>
    /// A box of that prefab holds the player landing on it; then, from the water below, a tap jumps the
    /// player into it and it breaks and hides.
    /// </summary>
    GameObject LandOnThenJumpInto(string prefab)
    {
        Play();
        GameManager.Instance.GameState = GameState.Play;
        // Box at x 1, height 1.5; the player dropped from above settles on it at y 2.
        GameObject box = FromPool(prefab, 1, 1.5f);
        Put(0, 3);
        Until(() => player.isOnPlatform);
        Assert.Equal(2, Y, 3);
        Assert.All(box.GetComponentsInChildren<Collider2D>(), c => Assert.True(c.enabled));
        Assert.Equal(0, EventTracker.Instance.VerifyEvent("BoxCrashed"));

        // Under the box at water level, so a jump rises into it.
        Put(1, 0);
        EngineLoop.Step();
        // A press held for one frame only.
        Press(true);
        EngineLoop.Step();
        Press(false);
        Until(() => !box.collider2D.enabled);
        // Alpha 0: the box is hidden.
        Assert.Equal(0, box.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("BoxCrashed"));
        return box;
    }

    [Fact]
    public void ABoxHoldsAPlayerLandingOnItAndBreaksUnderOneRisingIntoIt()
    {
        GameObject box = LandOnThenJumpInto("Box_Wood");
        Assert.All(box.GetComponentsInChildren<Collider2D>(), c => Assert.False(c.enabled));
        Assert.True(box.GetComponentInChildren<ParticleSystem>().isPlaying);
        // Exactly one force had an x part: -1000, back along x.
        Assert.Equal(new Vector2(-1000, 0), Assert.Single(forces, f => f.x != 0));

        // Turned off and on, as a pooled object reused is, the box has its colliders and full
        // alpha back.
        box.SetActive(false);
        box.SetActive(true);
        Assert.All(box.GetComponentsInChildren<Collider2D>(), c => Assert.True(c.enabled));
        Assert.Equal(1, box.GetComponent<SpriteRenderer>().color.a);
    }

    [Fact]
    public void AnIronBoxHoldsAPlayerLandingOnItAndBreaksUnderOneRisingIntoIt()
    {
        LandOnThenJumpInto("Box_Iron");
    }

    [Fact]
    public void AMagneticCoinThePlayerPassesIsPulledToItAndCountedOnce()
    {
        Play();
        GameManager.Instance.GameState = GameState.Play;
        GameObject coin = FromPool("Coin_Magnetic", 2, 1);
        Until(() => ScoreManager.Instance.totalCoinsCollected == 1);
        // The coin ends within a tenth of a unit of the player.
        Assert.True((coin.transform.position - player.transform.position).magnitude < 0.1f);
        Run(1);
        Assert.Equal(1, ScoreManager.Instance.totalCoinsCollected);

        // Given back to the pool and handed out again, the same coin is pulled again before it counts.
        GameElementsPoolManager.Instance.PoolObject(coin);
        Put(0, Y);
        // Draws from the pool until it hands back this coin; other coins drawn are left at x -100,
        // behind the player.
        while (FromPool("Coin_Magnetic", -100, 1) != coin) { }
        // Two units ahead of the player.
        coin.transform.position = new Vector3(player.transform.position.x + 2, 1, 0);
        // Stops when the coin shrinks or counts, whichever comes first; the count must still be 1
        // then.
        Until(() => coin.transform.localScale.x < 1 || ScoreManager.Instance.totalCoinsCollected == 2);
        Assert.Equal(1, ScoreManager.Instance.totalCoinsCollected);
        Until(() => ScoreManager.Instance.totalCoinsCollected == 2);
        Run(1);
        Assert.Equal(2, ScoreManager.Instance.totalCoinsCollected);
    }

    [Fact]
    public void TheWaterPushesUpByDepthClampedAndHarderWhileRising()
    {
        Play();
        GameManager.Instance.GameState = GameState.Play;
        // Held, a press dives: shallow the push is at its least, deep at its most.
        Press(true);
        Until(() => Y < -0.5f);
        // Shallow the push is 750, its least; deep it is 1250, its most.
        Assert.Equal(750, forces.Last().y, 1);
        Until(() => Y < -3);
        Assert.Equal(1250, forces.Last().y, 1);

        // Let go, the water lifts the player, pushing by depth and harder while it rises.
        Press(false);
        Until(() => Y > -1.2f);
        // Expected push 50 × (10 − 9.81 × Y) within 1; at Y −1 that is 50 × 19.81, about 990.5.
        Assert.InRange(forces.Last().y, 50 * (10 - 9.81f * Y) - 1, 50 * (10 - 9.81f * Y) + 1);
        Until(() => player.isOnWater);
        forces.Clear();
        // Floating on the water, a frame passes with no force pushed.
        EngineLoop.Step();
        Assert.Empty(forces);
    }
}
