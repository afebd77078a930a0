using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Storage;
using UnityEngine;
using Xunit;

/// <summary>
/// The run's world: level chunks, elements, background, water, checkpoints, power-ups, head start
/// and tutorial, with a plain stand-in for the player (the player's own object is another area's).
/// </summary>
public class WorldTests : EngineTest
{
    /// <summary>Takes the messages the world sends the player.</summary>
    class PlayerMessages : MonoBehaviour
    {
        public readonly List<Vector2> Forces = new List<Vector2>();
        void AddExternalForce(Vector2 force) { Forces.Add(force); }
        void PlayBoxSmokeFX() { }
    }

    GameObject player;
    List<Vector2> Forces { get { return player.GetComponent<PlayerMessages>().Forces; } }

    /// <summary>
    /// A new start on a fresh save (the storage and event singletons reset), with the stand-in
    /// player: a body moved only by its velocity, the collect target, the default and water colliders.
    /// </summary>
    void NewStart(bool tutorialPlayed = true)
    {
        typeof(GameStorageManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(EventTracker).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        var settings = GameStorageManager.Instance.Settings;
        settings.HasPlayedTutorial = tutorialPlayed;
        GameStorageManager.Instance.Settings = settings;
        player = new GameObject("Player") { tag = Tags.Player_Controller };
        player.transform.position = new Vector3(0, 0.5f, 0);
        player.AddComponent<Rigidbody2D>().isKinematic = true;
        player.AddComponent<PlayerController>();
        player.AddComponent<PlayerMessages>();
        player.AddComponent<CollectibleTargetController>().radius = 0.5f;
        Part("DefaultCollider", Tags.Player_DefaultCollider).AddComponent<CircleCollider2D>().radius = 0.5f;
        Part("WaterCollider", Tags.Player_WaterCollider).AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
    }

    GameObject Part(string name, string tag)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = player.transform;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>The gameplay scene loaded, its objects started and the game manager's level begun.</summary>
    void Play(bool tutorialPlayed = true)
    {
        NewStart(tutorialPlayed);
        Object.DontDestroyOnLoad(player);
        Load("GamePlay");
        EngineLoop.Step();
        EngineLoop.Step();
    }

    static LevelChunkController[] Chunks()
    {
        return Object.FindObjectsOfType<LevelChunkController>().OrderBy(c => c.LeftMargin.position.x).ToArray();
    }

    static GameObject FromPool(string name, float x, float y)
    {
        return GameElementsPoolManager.Instance.GetObjectOfPrefabType(name, null, new Vector3(x, y, 0));
    }

    static void Run(float seconds) { EngineLoop.Run(seconds); }

    [Fact]
    public void ARunStreamsChunksAheadRecyclesThemBehindAndCountsDistanceAndCoins()
    {
        Play();
        LevelChunkController[] chunks = Chunks();
        Assert.Equal(5, chunks.Length);
        Assert.Equal(Camera.main.ViewportToWorldPoint(new Vector3(1.5f, 0, 0)).x, chunks[0].LeftMargin.position.x, 3);
        for (int i = 1; i < chunks.Length; i++) Assert.Equal(chunks[i - 1].RightMargin.position.x, chunks[i].LeftMargin.position.x, 3);
        Assert.All(chunks, c => Assert.True(c.transform.childCount > 2));

        // As the menu starts a run: the camera follows the player, who rides through the first coin.
        GameManager.Instance.GameState = GameState.Play;
        var follow = Camera.main.GetComponent<SmoothFollowCamera>();
        follow.followTarget = player;
        follow.enabled = true;
        Transform coin = chunks[0].GetComponentsInChildren<BasicCoinController>().OrderBy(c => c.transform.position.x).First().transform;
        player.transform.position = new Vector3(0, coin.position.y, 0);
        player.rigidbody2D.velocity = new Vector2(10, 0);
        Run(20);

        Assert.InRange(ScoreManager.Instance.totalDistanceTravelled, 199, 200);
        Assert.True(ScoreManager.Instance.totalCoinsCollected >= 1);
        Assert.True(chunks[0] == null);
        LevelChunkController[] now = Chunks();
        Assert.Equal(5, now.Length);
        Assert.True(Camera.main.WorldToViewportPoint(now[0].RightMargin.position).x >= 0);
        Assert.True(now[4].RightMargin.position.x > player.transform.position.x + 20);
    }

    [Fact]
    public void ACheckpointPassedResetsTheClockAndScoresTheTimeLeftOnceButNotInTheTutorial()
    {
        Play();
        GameManager.Instance.RemainingTime = 4;
        FromPool("Checkpoint", 3, 0);
        player.rigidbody2D.velocity = new Vector2(10, 0);
        Run(1);
        Assert.Equal(15, GameManager.Instance.RemainingTime);
        Assert.Equal(200, ScoreManager.Instance.totalScore);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("RideThroughCheckpoint"));

        player.transform.position = new Vector3(3, 0.5f, 0);
        player.rigidbody2D.velocity = Vector2.zero;
        GameManager.Instance.RemainingTime = 2;
        Run(0.5f);
        Assert.Equal(2, GameManager.Instance.RemainingTime);

        GameManager.Instance.isOnTutorial = true;
        FromPool("Checkpoint", 6, 0);
        player.rigidbody2D.velocity = new Vector2(10, 0);
        Run(1);
        Assert.Equal(15, GameManager.Instance.RemainingTime);
        Assert.Equal(200, ScoreManager.Instance.totalScore);
    }

    [Fact]
    public void AHeadStartReplacesTheChunksWithItsCoinRunThenChainsTheMainChunks()
    {
        Play();
        LevelChunkController[] before = Chunks();
        float origin = before[0].LeftMargin.position.x;
        LevelChunksManager.Instance.RemoveChunksAndAddHeadStart();
        EngineLoop.Step();

        Assert.All(before, c => Assert.True(c == null));
        LevelChunkController[] chunks = Chunks();
        Assert.Equal(6, chunks.Length);
        float[] coins = chunks[0].GetComponentsInChildren<BasicCoinController>().Select(c => c.transform.position.x - origin).OrderBy(x => x).ToArray();
        Assert.Equal(Enumerable.Range(0, 20).Select(i => 2f + 3 * i), coins);
        Assert.Equal(origin + 60, chunks[1].LeftMargin.position.x, 3);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("HeadStartUsed"));
    }

    [Fact(Skip = "The tutorial's clock step and its end call HUDManager.Instance, null in the HUD skeleton: unskip once the HUD area is in")]
    public void TheFirstRunIsTheTutorialItsStepsAdvanceByDistanceThenRandomGenerationStarts()
    {
        Play(tutorialPlayed: false);
        Assert.True(GameManager.Instance.isOnTutorial);
        LevelChunkController tutorial = Assert.Single(Chunks());
        Assert.Equal(260, tutorial.RightMargin.position.x - tutorial.LeftMargin.position.x, 3);

        GameManager.Instance.GameState = GameState.Play;
        TutorialManager.Instance.StartTutorial();
        Run(6.2f);
        var steps = new[] { ("Tap to jump", 51f), ("You can jump\nin midair", 107f), ("Tap and hold\nto dive", 174f), ("This is your\ntime clock", 197f), ("Reset it with\ncheckpoints", 248f) };
        foreach (var (text, x) in steps)
        {
            Assert.Equal(text, Assert.Single(Object.FindObjectsOfType<TutorialText>()).GetComponentInChildren<TextMesh>().text);
            Assert.False(GameStorageManager.Instance.Settings.HasPlayedTutorial);
            player.transform.position = new Vector3(x, 0.5f, 0);
            Run(4);
        }

        Assert.Equal(TutorialStateEnum.End, TutorialManager.Instance.TutorialState);
        Assert.True(GameStorageManager.Instance.Settings.HasPlayedTutorial);
        Assert.False(GameManager.Instance.isOnTutorial);
        Assert.True(tutorial == null);
        Assert.Equal(5, Chunks().Length);
    }

    [Fact]
    public void TheGeneratorKeepsToTheDifficultyOfTheDistanceAndPutsACheckpointWithinEachBudget()
    {
        NewStart();
        LevelChunkData Chunk(int difficulty, float width, bool checkpoint = false)
        {
            var elements = new ArrayList();
            if (checkpoint) elements.Add(new GameElementData { prefabPath = "Prefabs/Gameplay/GameElements/Obstacles/Bonus/Checkpoint", position = Vector3.right });
            return new LevelChunkData { difficultyLevel = difficulty, rightMargin = Vector3.right * width, gameElements = elements };
        }
        LevelChunkData cp = Chunk(0, 16, true);
        var generation = new ChunkGenerationByDifficulty(new[] { Chunk(0, 20), Chunk(1, 20), Chunk(5, 20), Chunk(9, 20), cp });
        generation.PreGenerated();
        LevelChunkData[] picked = Enumerable.Range(0, 200).Select(i => generation.GetChunk()).ToArray();

        // A power-up-free start favours difficulty 0 once; two widths of 20 use up the 60-unit budget.
        Assert.Equal(new[] { 0, 1 }, picked.Take(2).Select(c => c.difficultyLevel));
        Assert.Same(cp, picked[2]);
        string runs = string.Concat(picked.Select(c => c == cp ? 'C' : 'o'));
        Assert.DoesNotContain("ooo", runs);
        int[] levels = picked.Where(c => c != cp && c.difficultyLevel > 0).Select(c => c.difficultyLevel).ToArray();
        Assert.Equal(levels.OrderBy(l => l), levels);
        Assert.Equal(new[] { 1, 5, 9 }, levels.Distinct());
    }

    [Fact]
    public void PowerUpsTouchedTakeEffectUntilTheirTimeIsUp()
    {
        Play();
        GameObject near = FromPool("Coin", 1.2f, 0.5f);
        Run(0.5f);
        Assert.Equal(0, ScoreManager.Instance.totalCoinsCollected);

        // A magnet widens the pull: the coin slides to the player and counts.
        GameObject magnet = FromPool("PowerUp_Magnet", 0, 0.5f);
        Run(0.1f);
        Assert.Same(magnet, PowerUpsManager.Instance.GetCurrentActivePowerUp());
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("MagnetActive"));
        Run(1.5f);
        Assert.Equal(1, ScoreManager.Instance.totalCoinsCollected);
        Assert.True((near.transform.position - player.transform.position).magnitude <= 1);

        // Double coins replace the magnet: a coin out of the default reach stays, one touched counts two.
        FromPool("PowerUp_DoubleCoins", 0, 0.5f);
        Run(0.1f);
        Assert.False(magnet.activeSelf);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("MagnetDeactived"));
        GameObject far = FromPool("Coin", 1.2f, 0.5f);
        FromPool("Coin", 0.5f, 0.5f);
        Run(1);
        Assert.Equal(3, ScoreManager.Instance.totalCoinsCollected);
        Assert.Equal(new Vector3(1.2f, 0.5f, 0), far.transform.position);

        // The frozen clock stops the clock until its time (10 s at level 0) is up.
        Run(9.5f);
        Assert.Null(PowerUpsManager.Instance.GetCurrentActivePowerUp());
        GameManager.Instance.RunClock = true;
        FromPool("PowerUp_FrozenClock", 0, 0.5f);
        Run(9.5f);
        Assert.False(GameManager.Instance.RunClock);
        Run(0.6f);
        Assert.True(GameManager.Instance.RunClock);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("TimeFreezeDeactivated"));
    }

    [Fact]
    public void ABoxHoldsAPlayerLandingOnItAndBreaksUnderOneRisingIntoIt()
    {
        Play();
        GameManager.Instance.GameState = GameState.Play;
        GameObject box = FromPool("Box_Wood", 0, 0.5f);
        player.transform.position = new Vector3(0, 1.9f, 0);
        player.rigidbody2D.velocity = new Vector2(0, -8);
        Run(0.1f);
        player.rigidbody2D.velocity = Vector2.zero;
        Run(0.5f);
        Assert.All(box.GetComponents<Collider2D>(), c => Assert.True(c.enabled));
        Assert.Equal(0, EventTracker.Instance.VerifyEvent("BoxCrashed"));

        player.rigidbody2D.velocity = new Vector2(0, 8);
        EngineLoop.Step();
        Assert.All(box.GetComponents<Collider2D>(), c => Assert.False(c.enabled));
        Assert.Equal(0, box.GetComponent<SpriteRenderer>().color.a);
        Assert.True(box.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.Equal(1, EventTracker.Instance.VerifyEvent("BoxCrashed"));
        Assert.Equal(new Vector2(-1000, 0), Assert.Single(Forces));

        box.SetActive(false);
        box.SetActive(true);
        Assert.All(box.GetComponents<Collider2D>(), c => Assert.True(c.enabled));
        Assert.Equal(1, box.GetComponent<SpriteRenderer>().color.a);
    }

    [Fact]
    public void TheWaterPushesUpByDepthClampedAndHarderWhileRising()
    {
        Play();
        foreach (var (y, vy, force) in new[] { (-1f, 0f, 750f), (-3f, 0f, 1250f), (-1f, 0.01f, 990.5f), (0.5f, 0f, 0f) })
        {
            player.transform.position = new Vector3(0, y, 0);
            player.rigidbody2D.velocity = new Vector2(0, vy);
            Forces.Clear();
            Run(0.1f);
            Assert.InRange(Forces.Count == 0 ? 0 : Forces.Last().y, force - 1, force + 1);
        }
    }
}
