/*
 * Builds a scrolling beach background. Awake loads cloud, water and spawnable prefabs and lines up
 * 50 randomly chosen spawnables from left to right at random gaps. Each LateUpdate then keeps the
 * manager level with the camera on x, shifts the spawnables left in proportion to the player's
 * horizontal speed, and recycles the leftmost one with a new spawnable past the rightmost once it
 * leaves the screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
	#region Static Fields and Constants

	private const string _prefabsPath = "Prefabs/Gameplay/Background/SunnyIsland/";

	private const string _spawnablePrefabsPath = "Prefabs/Gameplay/Background/SunnyIsland/Spawnable";

	private static BackgroundManager _instance;

	#endregion Static Fields and Constants

	#region Fields

	/// <summary>
	/// Leftovers from when it used to do paralax.
	/// </summary>
	private GameObject _cloudsPrefab;

	private GameObject _wavesPrefab;

	private GameObject _waterPrefab;

	private GameObject _clouds;

	private GameObject _water;

	private GameObject _waves;

	private GameObject _player;

	private GameObject[] _spawnablePrefabs;

	/// <summary>
	/// Kept in left-to-right order, with the leftmost at the head and the rightmost at the tail.
	/// ManageSpawnableQueues relies on this, since it tests only the head and appends after the
	/// tail.
	/// </summary>
	private Queue<GameObject> _spawnableQueue;

	private int _spawnableQueueDesiredLength = 50;

	/// <summary>
	/// Each gap between neighbours comes from Random.Range(_distanceMin, _distanceMax), so from 2.0
	/// up to 7.5 world units.
	/// </summary>
	private float _distanceMin = 2.0f;

	private float _distanceMax = 7.5f;

	private float _spawnableParalaxWeight = 0.2f;

	#endregion Fields

	#region Public Properties

	public static BackgroundManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject myObject = SelveFenUtils.NewGameObject(
					"BackgroundManager",
					Tags.BackgroundManager,
					SelveFenUtils.IconType.Tab,
					SelveFenUtils.IconColor.Cyan);

				myObject.AddComponent<BackgroundManager>();
			}

			return _instance;
		}
	}

	#endregion Public Properties

	#region Unity's Life-Cycle

	private void Awake()
	{
		_instance = this;
		_cloudsPrefab = Resources.Load<GameObject>("Prefabs/Gameplay/Background/SunnyIsland/Clouds");
		_waterPrefab = Resources.Load<GameObject>("Prefabs/Gameplay/Background/SunnyIsland/Water");
		_spawnablePrefabs = Resources.LoadAll<GameObject>(_spawnablePrefabsPath);

		_clouds = SelveFenUtils.InstantiatePrefab(_cloudsPrefab, Vector3.zero, transform);
		_clouds.renderer.sortingLayerName = "Background";
		_clouds.renderer.sortingOrder = 0;

		_water = SelveFenUtils.InstantiatePrefab(_waterPrefab, Vector3.zero, transform);
		_water.renderer.sortingLayerName = "Background";
		_water.renderer.sortingOrder = 1;

		_spawnableQueue = new Queue<GameObject>();
		GameObject spawnable = null;

		// Each spawnable sits one random gap right of the previous one, and the first sits one gap
		// right of x = 0. For example, gaps of 3 and 5 put the first two at x 3 and x 8.
		for (int i = 0; i < _spawnableQueueDesiredLength; i++)
		{
			// The int overload of Random.Range excludes its upper bound, so every index is in
			// range. An empty Spawnable folder makes this indexing throw.
			GameObject prefab = _spawnablePrefabs[Random.Range(0, _spawnablePrefabs.Length)];
			Vector3 initialPos = spawnable == null ? Vector3.zero : spawnable.transform.position;
			initialPos.x += Random.Range(_distanceMin, _distanceMax);
			initialPos.y = 0;
			initialPos.z = 0;

			spawnable = SelveFenUtils.InstantiatePrefab(prefab, initialPos, transform);
			_spawnableQueue.Enqueue(spawnable);
		}
	}

	private void Start()
	{
		TrySetupPlayer();
	}

	#endregion Unity's Life-Cycle

	#region Methods

	private bool TrySetupPlayer()
	{
		if (_player == null)
		{
			_player = GameManager.Instance.GetPlayer();
		}

		return (_player != null);
	}

	private void LateUpdate()
	{
		Vector3 pos = transform.position;
		pos.x = Camera.main.transform.position.x;
		transform.position = pos;

		ManageParalax(_spawnableQueue.ToArray(), _spawnableParalaxWeight, 0);

		ManageSpawnableQueues(_spawnableQueue, 0.5f);
	}

	private void ManageParalax(GameObject[] objects, float weight, float naturalVelocity)
	{
		if (!TrySetupPlayer())
		{
			return;
		}

		// Each object moves left by (weight * player x velocity + naturalVelocity) * deltaTime.
		// With weight 0.2, a speed of 10 and a 0.02 s frame, that is 0.04 units. While no player
		// is found, nothing moves.
		for (int i = 0; i < objects.Length; i++)
		{
			objects[i].transform.position +=
				(weight * _player.rigidbody2D.velocity.x + naturalVelocity) *
				Time.deltaTime * Vector3.left;
		}
	}

	private void ManageSpawnableQueues(Queue<GameObject> queue, float outOfBoundsMargin)
	{
		GameObject o = queue.Peek();
		// Only the head is tested, so at most one spawnable is recycled per frame. It is gone once
		// the point one unit right of it has a viewport x below -0.5, which is half a screen past
		// the left edge.
		bool outOfBounds = Camera.main.WorldToViewportPoint(o.transform.position + Vector3.right).x + outOfBoundsMargin < 0;

		if (outOfBounds)
		{
			o = queue.Dequeue();
			Destroy(o);

			GameObject prefab = _spawnablePrefabs[Random.Range(0, _spawnablePrefabs.Length)];
			GameObject[] arr = queue.ToArray();
			// The tail is read after the dequeue, so the new spawnable lands one random gap right
			// of the current rightmost and the order is kept.
			Vector3 pos = arr[arr.Length - 1].transform.position + Vector3.right * Random.Range(_distanceMin, _distanceMax);
			pos.y = 0;
			pos.z = 0;
			queue.Enqueue(SelveFenUtils.InstantiatePrefab(prefab, pos, transform));
		}
	}

	#endregion Methods
}
