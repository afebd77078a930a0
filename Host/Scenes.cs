using UnityEngine;

/// <summary>
/// The scene table: each scene built from the objects and components it held in the editor. The
/// gameplay scene's parts are built by the files beside this one, one area each.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        EngineLoop.Scenes["Splash"] = Splash;
        EngineLoop.Scenes["LoadingScreen"] = LoadingScreen;
        EngineLoop.Scenes["GamePlay"] = GamePlay;
    }

    static GameObject MainCamera()
    {
        var go = new GameObject("Main Camera") { tag = Tags.MainCamera };
        go.transform.position = new Vector3(0, 0, -10);
        go.AddComponent<Camera>().cullingMask = ~(1 << LayerMask.NameToLayer(Layers.GUI) | 1 << LayerMask.NameToLayer(Layers.Notifications));
        return go;
    }

    static void Splash()
    {
        MainCamera();
        new GameObject("SplashManager").AddComponent<SplashManager>().Cloud = new[] { new Sprite { name = "cloud_01" }, new Sprite { name = "cloud_02" }, new Sprite { name = "cloud_03" } };
    }

    static void LoadingScreen()
    {
        MainCamera();
        new GameObject("LoadingScreenManager").AddComponent<LoadingScreenManager>().contentPrefab = Resources.Load<GameObject>("Prefabs/GUI/LoadingScreenContent");
    }

    static void GamePlay()
    {
        MainCamera().AddComponent<SmoothFollowCamera>().enabled = false;
        GUICamera();
        Player();
        World();
        Hud();
        Menus();
    }

    /// <summary>The camera of the GUI layer, with its button input and the screen fade under it.</summary>
    static GameObject GUICamera()
    {
        var go = new GameObject("GUI Camera") { tag = Tags.GUICamera, layer = LayerMask.NameToLayer(Layers.GUI) };
        go.transform.position = new Vector3(0, 0, -10);
        Camera camera = go.AddComponent<Camera>();
        camera.cullingMask = 1 << go.layer;
        camera.depth = 1;
        camera.clearFlags = CameraClearFlags.Depth;
        go.AddComponent<GUICameraManager>();
        // Hands the GUI layer's presses to its sprite buttons.
        go.AddComponent<GUILayerManager>();
        SelveFenUtils.InstantiatePrefab(Resources.Load<GameObject>("Prefabs/GUI/Fade"), go.transform.position + new Vector3(0, 0, 1), go.transform);
        return go;
    }

    // The areas of the gameplay scene, each in its own file.
    static partial void Player();
    static partial void World();
    static partial void Hud();
    static partial void Menus();
}
