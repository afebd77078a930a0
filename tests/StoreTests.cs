/*
 * Drives GameStoreScreen through the recorded immediate-mode GUI. OpenStore saves the player's
 * coins and any store items, then adds the screen to a new GameObject and steps one frame so that
 * it draws. Click presses a button by its text and steps again so the screen handles the press.
 * Shown searches the recorded draw calls for a kind and text, and Coins reads the stored balance.
 * The tests cover prices, upgrade rows, item limits, the coins packs page, the close callback, and
 * a bought upgrade's effect in a GamePlay run.
 */
using System.Linq;
using Assets.Storage;
using Assets.Storage.Models;
using Prime31;
using UnityEngine;
using Xunit;
using ItemType = GameStore.GameStoreManager.StoreItemType;

public class StoreTests : EngineTest
{
    /// <summary>The store as its callers open it: a new object given the screen, then one drawn frame.</summary>
    static GameStoreScreen OpenStore(int coins, params (ItemType type, int level)[] items)
    {
        Player player = GameStorageManager.Instance.Player;
        player.Coins = coins;
        // The coins change is only stored once the player is assigned back through the setter.
        GameStorageManager.Instance.Player = player;
        foreach (var item in items) GameStorageManager.Instance.AddStoreItem(new StoreItem { Type = (int)item.type, LevelIndex = item.level });
        var screen = new GameObject("GameStore").AddComponent<GameStoreScreen>();
        // Without this first frame nothing has been drawn, so Shown finds nothing and Click has no
        // button to press.
        EngineLoop.Step();
        return screen;
    }

    static void Click(string text) { GUI.Click(text); EngineLoop.Step(); }
    static bool Shown(string kind, string text) { return GUI.Drawn.Any(d => d.kind == kind && d.text == text); }
    static int Coins { get { return GameStorageManager.Instance.Player.Coins; } }

    [Fact]
    public void BuyingAnUpgradeAndAConsumableSpendsCoinsThenCloseHandsBackTheScreen()
    {
        GameStoreScreen screen = OpenStore(5000);
        GameObject closed = null;
        screen.RegisterCloseCallback(go => closed = go);
        Assert.True(Shown("label", "Coins: 5000"));

        Click("Upgrade your magnet");
        Click("Head Start");

        // The first magnet upgrade and one Head Start cost 1600 each: 5000 - 3200 = 1800. The
        // label shows 1800 after the next frame.
        Assert.Equal(5000 - 1600 - 1600, Coins);
        Assert.Equal(1, PowerUpsDataModel.Load().magnetUpgradeLevel);
        Assert.Equal(1, GameStorageManager.Instance.GetTotalItemCount(ItemType.HeadStartConsumable));
        EngineLoop.Step();
        Assert.True(Shown("label", "Coins: 1800"));

        Click("Close");
        Assert.Same(screen.gameObject, closed);
    }

    [Fact]
    public void UpgradeKeepsOneRowAtTheNextLevelsPriceAndItemsStopAtTheirLast()
    {
        OpenStore(20000, (ItemType.MagnetPowerUp, 1), (ItemType.TimeFreezePowerUp, 3));
        // Eight Head Start rows are added at the default level, the count this test expects to be
        // the item's last.
        for (int i = 0; i < 8; i++) GameStorageManager.Instance.AddStoreItem(new StoreItem { Type = (int)ItemType.HeadStartConsumable });
        EngineLoop.Step();

        Click("Upgrade your magnet");

        // The upgrade from level 1 costs 4800, and the existing magnet row moves to level 2
        // instead of a second row being added.
        Assert.Equal(20000 - 4800, Coins);
        Assert.Equal(2, GameStorageManager.Instance.StoreItems.Single(i => i.Type == (int)ItemType.MagnetPowerUp).LevelIndex);
        EngineLoop.Step();
        // At level 2 the magnet can still be upgraded. The Time Freezer at 3 and Head Start at
        // eight rows are no longer offered, while Continue still is.
        Assert.True(Shown("button", "Upgrade your magnet"));
        Assert.False(Shown("button", "Upgrade your Time Freezer"));
        Assert.False(Shown("button", "Head Start"));
        Assert.True(Shown("button", "Continue"));
    }

    [Fact]
    public void NotEnoughCoinsBuysNothing()
    {
        // 1599 is one coin short of the 1600 Head Start price.
        OpenStore(1599);

        Click("Head Start");

        Assert.Equal(1599, Coins);
        Assert.Empty(GameStorageManager.Instance.StoreItems);
        Assert.True(Shown("label", "Not enough coins! Buy more in the coins packs."));
    }

    [Fact]
    public void CoinsPacksPageBuysThroughBillingAndOnlyAPaidPackAddsCoins()
    {
        GameStoreScreen screen = OpenStore(100);
        // The coins packs page replaces the item buttons with pack buttons on the next frame.
        screen.CoinsPacksScreenEnabled = true;
        EngineLoop.Step();
        Assert.True(Shown("button", "4.000 Coins $0.99"));
        Assert.False(Shown("button", "Head Start"));

        // With no paid order id set, billing reports a cancelled purchase and the balance stays at
        // 100.
        Click("4.000 Coins $0.99");
        Assert.Equal(100, Coins);
        Assert.True(Shown("label", "Purchase not completed: Purchase cancelled"));

        // With a paid order id set, the next pack purchase completes and adds its 8440 coins.
        IAP.PaidOrderId = "12999763169054705758.1371079406387615";
        Click("8.440 Coins $1.99");
        Assert.Equal(100 + 8440, Coins);
    }

    [Fact]
    public void AnUpgradeBoughtCountsInARunOfTheSameScene()
    {
        GameStorageManager.Instance.Settings = new Settings { HasPlayedTutorial = true };
        Load("GamePlay");
        Run(1.8f);
        OpenStore(1600);
        Click("Upgrade your magnet");
        Click("Close");

        HomeGUIManager.Instance.StartGame();
        Run(5.8f);
        // Setting 60 s of time keeps the run going past the 15 s window measured below.
        GameManager.Instance.RemainingTime = 60f;
        LevelChunksManager.Instance.RemoveChunksAndAddHeadStart();
        PowerUpsManager.Instance.OnPlayerCollectPowerUp(new GameObject("Magnet") { tag = Tags.PowerUps_Magnet });

        // The magnet's first upgrade level lasts 15 s, not the 10 s of none.
        GameObject clock = HUDManager.Instance.powerUpsClock.gameObject;
        // At 14.8 s the clock is still shown, and by 15.2 s it is gone, which brackets the
        // upgraded duration.
        Run(14.8f);
        Assert.True(clock.activeSelf);
        Run(0.4f);
        Assert.False(clock.activeSelf);
    }
}
