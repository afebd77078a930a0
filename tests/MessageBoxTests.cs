using System.Linq;
using Assets.Storage;
using Assets.Storage.Models;
using UnityEngine;
using Xunit;

/// <summary>Message boxes, which outlive the scene, after the gameplay scene is loaded again.</summary>
public class MessageBoxTests : EngineTest
{
    /// <summary>Presses and releases on the object through the camera that draws it, then lets the click go through.</summary>
    static void Tap(Component target, Camera camera)
    {
        Vector3 v = camera.WorldToViewportPoint(target.transform.position);
        var screen = new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
        Input.SetPointer(screen, true);
        EngineLoop.Step();
        Input.SetPointer(screen, false);
        EngineLoop.Step();
    }

    [Fact]
    public void AfterHomeFromThePauseScreenAMessageBoxShowsAndClosesWithItsOk()
    {
        GameStorageManager.Instance.Settings = new Settings { HasPlayedTutorial = true };
        Load("GamePlay");
        EngineLoop.Run(1.8f);
        HomeGUIManager.Instance.StartGame();
        EngineLoop.Run(5f);
        Camera gui = GameObject.FindGameObjectWithTag(Tags.GUICamera).camera;
        Tap(HUDManager.Instance.pauseButton, gui);
        EngineLoop.Run(1.5f);
        Tap(PauseScreenManager.Instance.homeButton, gui);
        for (int i = 0; i < 30 && Application.loadedLevelName != "LoadingScreen"; i++) EngineLoop.Step();
        Assert.Equal("LoadingScreen", Application.loadedLevelName);
        EngineLoop.Run(1f);
        Assert.Equal("GamePlay", Application.loadedLevelName);

        bool ok = false;
        NotificationsManager.Instance.MessageBox("After home", () => ok = true);
        EngineLoop.Step();
        Assert.Equal(new[] { "After home" }, NotificationsManager.Instance.GetComponentsInChildren<TextMesh>().Select(t => t.text));
        Tap(NotificationsManager.Instance.GetComponentInChildren<RoundTweenButton>(), NotificationsManager.Instance.camera);
        EngineLoop.Run(0.9f);
        Assert.True(ok);
        Assert.Empty(NotificationsManager.Instance.GetComponentsInChildren<TextMesh>());
        Assert.False(NotificationsManager.IsShown);
    }
}
