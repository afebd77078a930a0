using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameElementsPoolManager : MonoBehaviour {

	private static GameElementsPoolManager _instance = null;

	private Dictionary<string, GameElementPool> gameElementPools = new Dictionary<string, GameElementPool>();

	public static GameElementsPoolManager Instance {
		get {
			if(!_instance) {
				GameObject go = SelveFenUtils.NewGameObject("GameElementsPoolManager",
					Tags.GameElementsPoolManager, 
					SelveFenUtils.IconType.Tab, 
					SelveFenUtils.IconColor.Red);
				
				// AddComponent runs Awake at once, which sets _instance, so the getter below
				// returns the new component.
				go.AddComponent<GameElementsPoolManager>();
			}
			
			return _instance;
		}
	}
	
	void Awake() {
		_instance = this;
	}

	public GameObject GetObjectOfPrefabType(string prefabName, Transform parent, Vector3 localPosition) {
		GameElementPool gameElementPool = null;
		// No pool registered under this name gives null; callers must check before use.
		try {
			gameElementPool = gameElementPools[prefabName];
		}
		catch(KeyNotFoundException) {
			return null;
		}
		
		// finds new object or creates new if needed
		return FindGameObjectInPool(gameElementPool, parent, localPosition);
	}

	/// <summary>
	/// prefabName is a Resources path; a prefab that fails to load creates no pool and reports
	/// nothing.
	/// </summary>
	public void CreatePool(string prefabName, int poolSizeMin) {
		GameObject newPrefab = Resources.Load<GameObject>(prefabName);
		
		// This shouldn't happen, but just in case
		if(newPrefab == null) {
			return;
		}
		
		CreatePool(newPrefab, poolSizeMin);
	}

	/// <summary>
	/// Pre-instantiates poolSizeMin inactive copies under this manager, so a value of 0 or less
	/// yields an empty pool that grows on demand.
	/// </summary>
	public void CreatePool(GameObject prefab, int poolSizeMin) {
		ArrayList objectArray = new ArrayList();
		
		// populate pool
		for(int i=0; i < poolSizeMin; i++) {
			GameObject goObj = SelveFenUtils.InstantiatePrefab(prefab, Vector3.zero, this.transform);
			
			PoolObject(objectArray, goObj, true);
		}
		
		// create object
		GameElementPool gameElementPool = new GameElementPool();
		gameElementPool.poolSizeMin = poolSizeMin;
		gameElementPool.objectArray = objectArray;
		gameElementPool.prefab = prefab;
		
		// Pools are keyed by prefab.name; a second pool for the same name is dropped and the first
		// one stays.
		try {
			gameElementPools.Add(prefab.name, gameElementPool);
		}
		catch(System.ArgumentException) {
		}
	}
	
	/****** USED TO POOL/UNPOOL GAME OBJECTS ******/
	
	// sets inactive and adds to pool
	public void PoolObject(GameObject go, bool disable = true) {
		GameElementPool gameElementPool;
		// Lookup uses the object's own name, so it must match a pool key, or the object is left
		// untouched.
		try {
			gameElementPool = gameElementPools[go.name];
		}
		catch(KeyNotFoundException) {
			return;
		}
		
		PoolObject(gameElementPool.objectArray, go, disable);
	}
	
	private void PoolObject(ArrayList pool, GameObject go, bool disable = true) {
		// With disable false the object stays active, so it is tracked but not handed out again
		// until something deactivates it.
		if(disable) {
			go.BroadcastMessage("OnPoolObject", SendMessageOptions.DontRequireReceiver);
			go.SetActive(false);
		}
		
		go.transform.parent = this.transform;
		pool.Add(go);
	}

	// removes from pool, sets active and calls OnUnpoolObject
	private void UnpoolObject(ArrayList pool, GameObject go, Transform parent, Vector3 localPosition) {
		// remove from pool
		pool.Remove(go);
		
		// default transform values and set active
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		
		go.SetActive(true);
		go.BroadcastMessage("OnUnpoolObject", SendMessageOptions.DontRequireReceiver);
	}

	// iterates through the pool looking for an inactive object
	// instantiates a new one if one isn't found
	private GameObject FindGameObjectInPool(GameElementPool pool, Transform parent, Vector3 localPosition) {
		
		// Try to recycle object	
		for(int i=0; i<pool.objectArray.Count; i++) {
			GameObject goObj = pool.objectArray[i] as GameObject;
			
			// Only inactive entries count as free; null entries are skipped.
			if(goObj != null && !goObj.activeInHierarchy) {
				
				// Becomes active
				UnpoolObject(pool.objectArray, goObj, parent, localPosition);
				
				// Return object
				return goObj;
			}
		}
	
		// If not found, instantiate a new one
		GameObject goObject = SelveFenUtils.InstantiatePrefab(pool.prefab, Vector3.zero, parent);
		// The new copy joins the pool still active, so it is tracked for later reuse.
		PoolObject(pool.objectArray, goObject, false);
		
		// Set Transform data
		goObject.transform.parent = parent;
		goObject.transform.localPosition = localPosition;
		
		return goObject;
	}
}
