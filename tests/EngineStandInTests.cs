using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Engine rules the game's jobs rest on that no game file in the build exercises yet.</summary>
public class EngineStandInTests : EngineTest
{
    class MessageLog : MonoBehaviour
    {
        public readonly List<string> Messages = new List<string>();
        void OnPressed() { Messages.Add("OnPressed"); }
        void OnReleased() { Messages.Add("OnReleased"); }
        void OnTriggerEnter2D(Collider2D other) { Messages.Add("Enter " + other.name); }
        void OnTriggerStay2D(Collider2D other) { if (Messages[Messages.Count - 1] != "Stay") Messages.Add("Stay"); }
        void OnTriggerExit2D(Collider2D other) { Messages.Add("Exit " + other.name); }
    }

    [Fact]
    public void PointerPressAndReleaseOnASpriteButtonReachItThroughGuiLayerManagerOnce()
    {
        var cam = new GameObject("GUICamera");
        cam.AddComponent<Camera>();
        cam.AddComponent<GUILayerManager>();
        var button = new GameObject("Button") { tag = Tags.SpriteButton, layer = LayerMask.NameToLayer(Layers.GUI) };
        button.transform.position = new Vector3(2, 1, 0);
        button.AddComponent<BoxCollider2D>();
        MessageLog log = button.AddComponent<MessageLog>();
        Vector3 onButton = cam.GetComponent<Camera>().WorldToScreenPoint(new Vector3(2.3f, 1.2f, 0));

        Input.SetPointer(Vector3.zero, true);
        EngineLoop.Step();
        Input.SetPointer(Vector3.zero, false);
        EngineLoop.Step();
        Assert.Empty(log.Messages);

        Input.SetPointer(onButton, true);
        EngineLoop.Step();
        Assert.True(GUILayerManager.IsSpriteButtonPressed);
        EngineLoop.Step();
        Assert.False(GUILayerManager.IsSpriteButtonPressed);
        Input.SetPointer(onButton, false);
        EngineLoop.Step();
        EngineLoop.Step();
        Assert.Equal(new[] { "OnPressed", "OnReleased" }, log.Messages);
    }

    [Fact]
    public void ABodyCrossingATriggerGetsEnterStayExitOnBothSidesUnlessIgnored()
    {
        var trigger = new GameObject("Coin");
        var box = trigger.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        MessageLog coin = trigger.AddComponent<MessageLog>();
        var player = new GameObject("Player");
        player.transform.position = new Vector3(-2, 0, 0);
        var body = player.AddComponent<Rigidbody2D>();
        body.gravityScale = 0;
        body.velocity = new Vector2(3, 0);
        var circle = player.AddComponent<CircleCollider2D>();
        MessageLog seen = player.AddComponent<MessageLog>();

        EngineLoop.Run(2f);
        Assert.Equal(new[] { "Enter Player", "Stay", "Exit Player" }, coin.Messages);
        Assert.Equal(new[] { "Enter Coin", "Stay", "Exit Coin" }, seen.Messages);

        Physics2D.IgnoreCollision(circle, box, true);
        body.velocity = new Vector2(-3, 0);
        EngineLoop.Run(2f);
        Assert.Equal(3, coin.Messages.Count);
    }

    [Fact]
    public void AtTimeScaleZeroEstimatedTimeTweensFinishWhileScaledOnesWait()
    {
        var label = new GameObject("Label");
        new GameObject("text").transform.parent = label.transform;
        label.transform.GetChild(0).gameObject.AddComponent<TextMesh>();
        MultipleTextMeshLabel text = label.AddComponent<MultipleTextMeshLabel>();
        var board = new GameObject("Board");
        bool shown = false;
        EngineLoop.Step();

        Time.timeScale = 0;
        text.Fade(1f, 0f, 0.5f);
        LeanTween.scale(board, new Vector3(2, 2, 2), 0.5f).setEase(LeanTweenType.easeOutBounce).setUseEstimatedTime(true).setOnComplete(() => shown = true);
        EngineLoop.Run(1f);
        Assert.True(shown);
        Assert.Equal(new Vector3(2, 2, 2), board.transform.localScale);
        Assert.Equal(1f, label.GetComponentInChildren<TextMesh>().color.a);

        Time.timeScale = 1;
        EngineLoop.Run(1f);
        Assert.Equal(0f, label.GetComponentInChildren<TextMesh>().color.a);
    }
}
