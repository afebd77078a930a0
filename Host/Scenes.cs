using UnityEngine;

/// <summary>
/// The scene table: each scene built from the objects and components it held in the editor.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        EngineLoop.Scenes["Splash"] = Splash;
        EngineLoop.Scenes["LoadingScreen"] = LoadingScreen;
        EngineLoop.Scenes["GamePlay"] = GamePlay;
    }

    static GameObject MainCamera()
    {
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(0, 0, -10);
        go.AddComponent<Camera>();
        return go;
    }

    static void Splash()
    {
        MainCamera();
        var splash = new GameObject("SplashManager");
        splash.SetActive(false);
        splash.AddComponent<SplashManager>().Cloud = new[] { new Sprite { name = "cloud_01" }, new Sprite { name = "cloud_02" }, new Sprite { name = "cloud_03" } };
        splash.SetActive(true);
    }

    static void LoadingScreen()
    {
        MainCamera();
        var manager = new GameObject("LoadingScreenManager");
        manager.SetActive(false);
        manager.AddComponent<LoadingScreenManager>().contentPrefab = Resources.Load<GameObject>("Prefabs/GUI/LoadingScreenContent");
        manager.SetActive(true);
    }

    static void GamePlay()
    {
        MainCamera();
    }
}
