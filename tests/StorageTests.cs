/*
 * Tests the persistence of GameStorageManager. Start clears the manager's private static singleton
 * field through reflection, so the next Instance access builds a new manager, as a new start of
 * the game would. Each test calls Start first. It then writes settings, the player, store items,
 * scores, challenges or the last Android purchase record, and reads them back or checks counts
 * derived from them. The last test sets IAP.PaidOrderId before each GameStoreManager.BuyProduct
 * call to check which order ids the stored prefix accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Storage.Models;
using Assets.Storage;
using Assets.Storage.Models;
using GameStore;
using Prime31;
using Xunit;
using ItemType = GameStore.GameStoreManager.StoreItemType;

public class StorageTests : EngineTest
{
    /// <summary>A new GameStorageManager, as a new start of the game opens one on the data folder.</summary>
    static GameStorageManager Start()
    {
        // Nulling the static instance field makes the Instance getter create a fresh manager. If
        // the field name does not match, GetField returns null and SetValue throws.
        typeof(GameStorageManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return GameStorageManager.Instance;
    }

    static void AddItems(GameStorageManager storage, params (ItemType type, int level)[] items)
    {
        // The item type is stored as the enum's int value, so later lookups cast ItemType to int
        // before comparing.
        foreach (var item in items) storage.AddStoreItem(new StoreItem { Type = (int)item.type, LevelIndex = item.level });
    }

    [Fact]
    public void WhatOneStartStoresTheNextStartFinds()
    {
        var storage = Start();
        storage.Settings = new Settings { HasPlayedTutorial = true, SoundEnabled = true };
        // The changed settings are assigned back through the setter, and the next start must see
        // SoundEnabled as false.
        Settings settings = storage.Settings;
        settings.SoundEnabled = false;
        storage.Settings = settings;
        storage.Player = new Player { Id = 42, Name = "Ana", Coins = 300, Level = 2, FacebookId = "fb7", NotificationEnabled = true };
        AddItems(storage, (ItemType.MagnetPowerUp, 2));
        var date = new DateTime(2024, 5, 1, 12, 30, 0);
        storage.AddScore(new ScoreHistory { Date = date, Score = 1500 });
        storage.AddChallenge("fb9");
        storage.LastAndroidIAP = new AndroidIAP { OrderIdPrefix = "1299" };

        // The second Start drops the first manager, so every value asserted below has to come from
        // storage rather than memory.
        var next = Start();
        // The single settings row is expected to have Id 1, and the Android purchase record at the
        // end is expected to have Id 1 as well.
        Assert.Equal((1, true, false), (next.Settings.Id, next.Settings.HasPlayedTutorial, next.Settings.SoundEnabled));
        Player player = next.Player;
        Assert.Equal((42, "Ana", 300, 2, "fb7", true), (player.Id, player.Name, player.Coins, player.Level, player.FacebookId, player.NotificationEnabled));
        Assert.Equal(((int)ItemType.MagnetPowerUp, 2), next.StoreItems.Select(i => (i.Type, i.LevelIndex)).Single());
        Assert.Equal((date, 1500), next.Scores.Select(s => (s.Date, s.Score)).Single());
        Assert.Equal("fb9", next.Challenges.Single().FacebookId);
        Assert.Equal((1, "1299"), (next.LastAndroidIAP.Id, next.LastAndroidIAP.OrderIdPrefix));
    }

    [Fact]
    public void PlayerRowIsReplacedWhenItsIdChangesAndUpdatedOtherwise()
    {
        var storage = Start();
        Player player = storage.Player;
        player.Coins = 50;
        storage.Player = player;
        // Changing the Id and saving again must replace the player row. Player then reads Id 7 and
        // keeps the 50 coins, and a later save with the same Id only updates the coins.
        player.Id = 7;
        storage.Player = player;
        Assert.Equal((7, 50), (storage.Player.Id, storage.Player.Coins));
        player.Coins = 80;
        storage.Player = player;
        Assert.Equal((7, 80), (storage.Player.Id, storage.Player.Coins));
    }

    [Fact]
    public void ConsumablesAreCountedAndUsedOneRowAtATime()
    {
        var storage = Start();
        // Three SecondChance rows and one HeadStart row are added, and ContinuesRemaining counts
        // only the SecondChance rows, giving 3.
        AddItems(storage, (ItemType.SecondChanceConsumable, 0), (ItemType.HeadStartConsumable, 0), (ItemType.SecondChanceConsumable, 0), (ItemType.SecondChanceConsumable, 0));
        Assert.Equal(3, storage.ContinuesRemaining);
        // Using a consumable removes one matching row and returns true, so 3 continues drop to 2
        // while the HeadStart count stays at 1.
        Assert.True(storage.UseConsumable(ItemType.SecondChanceConsumable));
        Assert.Equal(2, storage.ContinuesRemaining);
        Assert.Equal(1, storage.GetTotalItemCount(ItemType.HeadStartConsumable));
    }

    [Fact]
    public void AFacebookIdKeepsOneChallenge()
    {
        var storage = Start();
        storage.AddChallenge("a");
        storage.AddChallenge("b");
        // The repeated id adds nothing. The ids are sorted because the stored order is not part of
        // the rule.
        storage.AddChallenge("a");
        Assert.Equal(new[] { "a", "b" }, storage.Challenges.Select(c => c.FacebookId).OrderBy(id => id));
    }

    [Fact]
    public void AddScoreGivesTheItemItsStoredIdSoItCanBeDeleted()
    {
        var storage = Start();
        var first = new ScoreHistory { Score = 10 };
        var second = new ScoreHistory { Score = 20 };
        storage.AddScore(first);
        storage.AddScore(second);
        // AddScore writes the stored ids 1 and 2 back into the passed objects, and DeleteScore
        // relies on that id to find the row.
        Assert.Equal((1, 2), (first.Id, second.Id));
        Assert.True(storage.DeleteScore(first));
        Assert.Equal(20, storage.Scores.Single().Score);
    }

    [Fact]
    public void PowerUpsDataModelReadsUpgradeLevelsFromStoreItems()
    {
        var storage = Start();
        AddItems(storage, (ItemType.MagnetPowerUp, 2), (ItemType.TimeFreezePowerUp, 3), (ItemType.HeadStartConsumable, 1));
        PowerUpsDataModel model = PowerUpsDataModel.Load();
        // The magnet at level 2 and the time freeze at level 3 become the model's upgrade levels.
        // The HeadStart row changes no upgrade, and double coins has no row, so it reads 0.
        Assert.Equal((2, 3, 0), (model.magnetUpgradeLevel, model.frozenClockUpgradeLevel, model.doubleCoinsUpgradeLevel));
    }

    [Fact]
    public void PurchaseSucceedsOnlyWithTheFirstOrderIdPrefix()
    {
        var storage = Start();
        var store = new GameStoreManager();
        var results = new List<bool>();
        string pack = GameStoreManager.GetProductData(GameStoreManager.ProductType.SecondCoinsPack).Id;
        // The first two orders share the prefix of the first paid order and succeed. The next two
        // fail, yet the stored prefix still ends up as the last one tried.
        foreach (string orderId in new[] { "1299.1", "1299.2", "5500.3", "5500" })
        {
            IAP.PaidOrderId = orderId;
            store.BuyProduct(pack, (paid, error) => results.Add(paid));
        }
        // PaidOrderId is static, so it is cleared to leave no paid order behind for other tests.
        IAP.PaidOrderId = null;
        Assert.Equal(new[] { true, true, false, false }, results);
        Assert.Equal("5500", storage.LastAndroidIAP.OrderIdPrefix);
    }
}
