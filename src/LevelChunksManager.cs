/*
 * Keeps a moving strip of level chunks ahead of the camera. Each chunk is a controller instance
 * whose children are pooled game elements plus two margin markers, and every new chunk starts at
 * the previous chunk's right margin. The current ChunkGenerationMethod decides which chunk data
 * comes next. One of the Start methods chooses it (random by difficulty, playlist or tutorial),
 * and the head start swaps it in for a single chunk. LateUpdate recycles the leftmost chunk once
 * it has left the screen and appends a new one. UpdateChunkData lets the generator run its own
 * update every 0.8 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelChunksManager : MonoBehaviour {
    #region Member Variables

    public enum GeneratorState {
        Running,
        Paused
    }

    /// <summary>
    /// Set to 5 in Awake; the number of chunks built at start and after a head start.
    /// </summary>
    public int MaxChunksLoaded { get; set; }

    /// <summary>
    /// Awake leaves it Paused and each Start method sets Running. LateUpdate recycles chunks only
    /// while Running.
    /// </summary>
    public GeneratorState State { get; set; }

    /// <summary>
    /// The front holds the leftmost (oldest) chunk and the back the rightmost. LateUpdate checks
    /// only the front, and new chunks chain from the back.
    /// </summary>
    private Queue<LevelChunkController> _loadedChunks = new Queue<LevelChunkController>();
    private TextAsset[] _levelChunksDataFiles = null;
    /// <summary>
    /// Holds whichever data set was loaded or assigned last. CreateLevelChunks checks it before
    /// building.
    /// </summary>
    private LevelChunkData[] _levelChunksData = null;
    private GameObject _levelChunkControllerPrefab = null;
    private int _playlistIndex;

    private Dictionary<string, int> _poolsSizes = null;

    /// <summary>
    /// Every prefab found under a folder gets its own pool of that size; for example, each
    /// collectible prefab gets 300.
    /// </summary>
    private Dictionary<string, int> _prefabPaths = new Dictionary<string, int>(){ //Used to instantiate Prefabs on Pools
        {"Prefabs/Gameplay/GameElements/Collectibles", 300},
        {"Prefabs/Gameplay/GameElements/PowerUps", 10},

        {"Prefabs/Gameplay/GameElements/Obstacles/Boxes", 80},
        {"Prefabs/Gameplay/GameElements/Obstacles/Isles", 50},
        {"Prefabs/Gameplay/GameElements/Obstacles/Platforms", 50},
        {"Prefabs/Gameplay/GameElements/Obstacles/Ramps", 10},
        {"Prefabs/Gameplay/GameElements/Obstacles/Bonus", 10},
        {"Prefabs/Gameplay/GameElements/Obstacles/Bombs", 20},
        {"Prefabs/Gameplay/GameElements/Obstacles/Poles", 20},

        {"Prefabs/Gameplay/GameElements/Decorative", 30},
    };

    #endregion

    #region Static Properties

    private static LevelChunksManager _instance = null;
    /// <summary>
    /// AddComponent runs Awake right away, and Awake sets _instance, so the first access returns
    /// the new component.
    /// </summary>
    public static LevelChunksManager Instance {
        get {
            if (_instance == null) {
                GameObject instance = SelveFenUtils.NewGameObject("LevelChunksManager",
                    Tags.LevelChunksManager, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
                instance.AddComponent<LevelChunksManager>();
            }

            return _instance;
        }
    }

    #endregion

    #region Monobehaviour Methods

    private void Awake() {
        _instance = this;

        _levelChunkControllerPrefab =
            Resources.Load<GameObject>("Prefabs/Gameplay/LevelChunkGeneration/LevelChunkController");

        MaxChunksLoaded = 5;
        State = GeneratorState.Paused;
        // The generator update first runs 2 s after Awake, then every 0.8 s.
        InvokeRepeating("UpdateChunkData", 2f, 0.8f);
        
        // Built once here and reused by StartGeneratingRandomly and after a head start.
        mainChunkGeneration = new ChunkGenerationByDifficulty(LoadLevelData("LevelChunks"));
        mainChunkGeneration.PreGenerated();
        
    }

    /// <summary>
    /// Creates pools for all prefabs needed at the level scene
    /// </summary>
    public void PreloadGameElements() {
        // The keys are copied to an array so the loop can index them and look up each folder's
        // pool size.
        string[] resourcesPaths = new string[_prefabPaths.Keys.Count];
        _prefabPaths.Keys.CopyTo(resourcesPaths, 0);
        for (int i = 0; i < resourcesPaths.Length; i++) {
            GameObject[] prefabs = Resources.LoadAll<GameObject>(resourcesPaths[i]);
            for (int j = 0; j < prefabs.Length; j++) {
                GameElementsPoolManager.Instance.CreatePool(prefabs[j], _prefabPaths[resourcesPaths[i]]);
            }
        }
    }

	//Warning! The chunk generation uses the level chunks that are loaded in the Awake based on the sixe of them!
    /// <summary>
    /// Begins to generate the level chunks
    /// </summary>
    public void StartGeneratingRandomly() {
        State = GeneratorState.Running;
		chunkGeneration = mainChunkGeneration;
        StartLevel();
    }

    /// <summary>
    /// Begins to generate the level chunks based on a playlist
    /// </summary>
    public void StartGeneratingFromPlaylist(LevelChunkData[] playlistData) {
        State = GeneratorState.Running;
        // A playlist builds a new generator on each call.
        _playlistIndex = 0;
        _levelChunksData = playlistData;
        chunkGeneration = new ChunkGenerationFromPlaylist(_levelChunksData);

        StartLevel();
    }

    public void StartGeneratingTutorial() {
        State = GeneratorState.Running;
        chunkGeneration = new TutorialChunkGeneration(LoadLevelData("Tutorial"));
        StartLevel();
    }

    public void RemoveTutorialChunk() {
        // Removes the oldest chunk. Dequeue throws InvalidOperationException if no chunk is
        // loaded.
        LevelChunkController chunkToDelete = _loadedChunks.Dequeue();
        Destroy(chunkToDelete.gameObject);
    }

    public void RemoveChunksAndAddHeadStart()
    {
        // Returns every non-margin child to the pool, then destroys each chunk, until the queue is
        // empty.
        while (_loadedChunks.Count > 0) {
            LevelChunkController chunkToDelete = _loadedChunks.Dequeue();
            foreach (Transform child in chunkToDelete.transform) {
                if (!child.gameObject.name.Contains("Margin")) {
                    GameElementsPoolManager.Instance.PoolObject(child.gameObject, true); //Destroys the instances
                }
            }
            Destroy(chunkToDelete.gameObject);
        }

        // One head-start chunk is built at the manager's own position, and the main generator is
        // put back. Because the queue was empty, Peek returns that chunk, so 5 main chunks follow
        // it, for 6 in total.
        chunkGeneration = new RandomChunkGeneration(LoadLevelData("HeadStart"));
        CreateLevelChunks(1, this.transform);
        EventTracker.Instance.SetEvent("HeadStartUsed", 1);
        chunkGeneration = mainChunkGeneration;
        CreateLevelChunks(MaxChunksLoaded, _loadedChunks.Peek().RightMargin.transform);
    }

    #endregion

    #region Private Methods

	private ChunkGenerationMethod mainChunkGeneration = null;
	private ChunkGenerationMethod headStartGeneration = null;
	private ChunkGenerationMethod chunkGeneration = null;
	private Dictionary<string, LevelChunkData[]> loadedChunkData = new Dictionary<string, LevelChunkData[]>();

    /// <summary>
    /// Loads all level chunk data from files.
    /// </summary>
	private LevelChunkData[] LoadLevelData(string folder) {
        // Each folder is read once and cached. Later calls return the same array, and a folder
        // with no files caches null.
        if (loadedChunkData.ContainsKey(folder)) {
            return loadedChunkData[folder];
        }
        _levelChunksDataFiles = Resources.LoadAll<TextAsset>(folder);

        _levelChunksData = _levelChunksDataFiles.Length > 0 ? new LevelChunkData[_levelChunksDataFiles.Length] : null;

        for(int i = 0; i < _levelChunksDataFiles.Length; i++) {
			_levelChunksData[i] = LevelChunkLoader.LoadLevelChunk(_levelChunksDataFiles[i]);
		}

        loadedChunkData[folder] = _levelChunksData;

		return _levelChunksData;
    }

    private void LoadLevelData(LevelChunkData[] playlistData) {
        _levelChunksData = playlistData;
    }

    /// <summary>
    /// Starts the generation of the level chunks.
    /// </summary>
    private void StartLevel() {
        // Viewport x 1.5 is half a screen width past the right edge of the main camera, so the
        // first chunk begins off screen.
        float posX = Camera.main.ViewportToWorldPoint(new Vector3(1.5f, 0, 0)).x;
        transform.position = Vector3.right * posX;

        if (!GameManager.Instance.isOnTutorial) {
            CreateLevelChunks(MaxChunksLoaded, this.transform);
        } else {
            CreateLevelChunks(1, this.transform);
        }
    }

    /// <summary>
    /// Creates level chunks
    /// </summary>
    /// <param name="count">The number of level chunks to create.</param>
    private void CreateLevelChunks(int count, Transform pivot) {
        // Each chunk is placed at the pivot's x with y and z at 0. Its margins are the data
        // offsets plus the full pivot position. The pivot then moves to the new right margin.
        // Example: pivot x 10 and rightMargin x 8 give a right margin at 18, where the next chunk
        // starts.
        if (_levelChunksData.Length == 0) return;

        Transform chunkPivot = pivot;
        for (int i = 0; i < count; i++) {
            GameObject go = SelveFenUtils.InstantiatePrefab(_levelChunkControllerPrefab, Vector3.zero);
            LevelChunkData data = chunkGeneration.GetChunk();
            go.transform.position = new Vector3(chunkPivot.position.x, 0, 0);
            go.transform.parent = this.transform;
            LevelChunkLoader.GetElementsFromPool(data.gameElements, go.transform);

            // Create left and right margins
            GameObject leftMargin = new GameObject();
            GameObject rightMargin = new GameObject();
            leftMargin.name = "LeftMargin";
            leftMargin.transform.parent = go.transform;
            leftMargin.transform.position = data.leftMargin + chunkPivot.position;
            rightMargin.name = "RightMargin";
            rightMargin.transform.parent = go.transform;
            rightMargin.transform.position = data.rightMargin + chunkPivot.position;

            LevelChunkController controller = go.GetComponent<LevelChunkController>();
            controller.LeftMargin = leftMargin.transform;
            controller.RightMargin = rightMargin.transform;

            _loadedChunks.Enqueue(controller);

            chunkPivot = controller.RightMargin;
        }
    }

    private void LateUpdate() {
        if (_loadedChunks.Count == 0 || State == GeneratorState.Paused) return;

        LevelChunkController chunk = _loadedChunks.Peek();
        // A viewport x below 0 means the right margin has passed the left edge. Only the front
        // chunk is tested, so at most one chunk is recycled per frame.
        if (Camera.main.WorldToViewportPoint(chunk.RightMargin.position).x < 0) {
            // disable chunk
            chunk = _loadedChunks.Dequeue();

            //All elements of chunk being destroyed
            for (int i = 0; i < chunk.transform.childCount; i++) {
                Transform child = chunk.transform.GetChild(i);
                if (!child.gameObject.name.Contains("Margin")) {
                    GameElementsPoolManager.Instance.PoolObject(child.gameObject, true); //Destroys the instances
                }
            }

            Destroy(chunk.gameObject);

            // enable a new chunk
            LevelChunkController[] allChunks = _loadedChunks.ToArray();
            // The new chunk chains from the last queued chunk. With an empty queue it uses the
            // removed chunk's margin, which is still readable because Destroy takes effect at the
            // end of the frame.
            CreateLevelChunks(1, allChunks.Length > 0 ? allChunks[allChunks.Length - 1].RightMargin : chunk.RightMargin);
        }
    }

    private void UpdateChunkData() {
        // Does nothing until a Start method or the head start has set a generator.
        if (chunkGeneration != null) {
            chunkGeneration.LateUpdate();
        }
    }

    #endregion
}
