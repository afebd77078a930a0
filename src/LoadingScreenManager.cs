using UnityEngine;

public class LoadingScreenManager : MonoBehaviour {

  // Content GameObject with loading scene things in it.
  public GameObject contentPrefab;

  // Stores an instance of the content prefab.
  GameObject _screenContent;

  void Awake() {
    // Instantiate screen content prefab.
    _screenContent = SelveFenUtils.InstantiatePrefab(contentPrefab, Vector3.zero, null);
    // Destroy objects from the gameplay scene in case the user returned for the home screen.
    DestroyObjectsWithTag(Tags.CollectiblesManager);
    // These managers are found by tag and destroyed with a 0.2 s delay, so they still exist for
    // the rest of this frame and for a few frames after.
    DestroyObjectsWithTag(Tags.GameManager);
    DestroyObjectsWithTag(Tags.PowerUpsManager);
    // Run in background when loading.
    if (!Application.runInBackground) {
      Application.runInBackground = true;
    }
  }

  private void DestroyObjectsWithTag(string tag) {
    // Find all objects with given tag and destroy them.
    GameObject[] gameObjects = GameObject.FindGameObjectsWithTag(tag);
    for (int i = 0; i < gameObjects.Length; i++) {
      Destroy(gameObjects[i], 0.2f);
      Debug.LogWarning("Destroyed duplicate " + tag + " object.");
    }
  }

  // Use this for initialization
  void Start () {
    // A game that was left paused (timeScale 0) would otherwise load with time frozen.
    Time.timeScale = 1; // just in case...
    if (!_screenContent.activeInHierarchy) {
      _screenContent.SetActive(true);
    }
    // Start runs after every Awake, so the duplicate managers are already queued for destruction
    // before the gameplay scene loads.
    Application.LoadLevel("GamePlay");
  }
}
