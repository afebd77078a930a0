using System;
using System.Linq;
using UnityEngine;
using Assets.Storage;
using Assets.Storage.Models;
using GameStore;

/// <summary>
/// The store, added to a new object as the ranking screen is and drawn with OnGUI: power-up
/// upgrades and consumables bought with the player's coins, and a page of coin packs bought through
/// billing.
/// </summary>
public class GameStoreScreen : MonoBehaviour
{
	/// <summary>
	/// True shows the coin packs page instead of the upgrades and consumables.
	/// </summary>
	public bool CoinsPacksScreenEnabled { get; set; }

	private GameStoreManager storeManager;
	private Action<GameObject> onCloseCallback;
	private string message;

	void Awake() {
		storeManager = new GameStoreManager();
	}

	/// <summary>
	/// Replaces any earlier callback; a null callback is stored too, and Close then destroys the store.
	/// </summary>
	public void RegisterCloseCallback(Action<GameObject> callback) {
		onCloseCallback = callback;
	}

	void OnGUI() {
		GUILayout.BeginArea(new Rect(10, 10, Screen.width - 20, Screen.height - 20));
		GUILayout.BeginVertical("box");
		GUILayout.Label("Coins: " + GameStorageManager.Instance.Player.Coins);
		if (CoinsPacksScreenEnabled) {
			foreach (GameStoreManager.ProductKeyValue product in GameStoreManager.Products) {
				if (GUILayout.Button(product.Value.Description + " " + product.Value.Price)) {
					BuyCoinsPack(product.Value);
				}
			}
			if (GUILayout.Button("Upgrades")) {
				CoinsPacksScreenEnabled = false;
			}
		} else {
			foreach (GameStoreManager.StoreItemKeyValue item in GameStoreManager.StoreItems) {
				int owned = Owned(item.Key);
				// The next level is the entry one above what is owned: none past the last level
				// of an upgrade or past the most consumables that can be kept.
				GameStoreManager.StoreItemLevelData next = item.Value.Levels.FirstOrDefault(l => l.Level == owned + 1);
				GUILayout.Label(item.Value.Description);
				if (next.Level == 0) {
					GUILayout.Label(item.Value.Title + ": " + owned + ", no more to buy");
				} else {
					GUILayout.Label(item.Value.Title + ": " + owned + ", next for " + next.Price + " coins");
					if (GUILayout.Button(item.Value.Title)) {
						BuyItem(item.Key, next);
					}
				}
			}
			if (GUILayout.Button("Coins packs")) {
				CoinsPacksScreenEnabled = true;
			}
		}
		if (message != null) {
			GUILayout.Label(message);
		}
		if (GUILayout.Button("Close")) {
			// Opened from a mission's skip, the store has no close callback and closes itself.
			if (onCloseCallback != null) {
				onCloseCallback(gameObject);
			} else {
				Destroy(gameObject);
			}
		}
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	private static bool IsUpgrade(GameStoreManager.StoreItemType type) {
		return type <= GameStoreManager.StoreItemType.TimeFreezePowerUp;
	}

	/// <summary>
	/// An upgrade is one row holding its level; each consumable bought is a row of its own.
	/// </summary>
	private int Owned(GameStoreManager.StoreItemType type) {
		if (IsUpgrade(type)) {
			StoreItem row = GameStorageManager.Instance.StoreItems.FirstOrDefault(i => i.Type == (int)type);
			return row == null ? 0 : row.LevelIndex;
		}
		return GameStorageManager.Instance.GetTotalItemCount(type);
	}

	private void BuyItem(GameStoreManager.StoreItemType type, GameStoreManager.StoreItemLevelData next) {
		Player player = GameStorageManager.Instance.Player;
		if (player.Coins < next.Price) {
			message = "Not enough coins! Buy more in the coins packs.";
			return;
		}
		player.Coins -= next.Price;
		GameStorageManager.Instance.Player = player;
		StoreItem row = IsUpgrade(type) ? GameStorageManager.Instance.StoreItems.FirstOrDefault(i => i.Type == (int)type) : null;
		if (row == null) {
			GameStorageManager.Instance.AddStoreItem(new StoreItem { Type = (int)type, LevelIndex = next.Level });
		} else {
			row.LevelIndex = next.Level;
			GameStorageManager.Instance.UpdatePowerUp(row);
		}
		PowerUpsManager.Instance.LoadData();
		message = null;
	}

	private void BuyCoinsPack(GameStoreManager.ProductData product) {
		storeManager.BuyProduct(product.Id, (paid, error) => {
			if (paid) {
				Player player = GameStorageManager.Instance.Player;
				player.Coins += product.Coins;
				GameStorageManager.Instance.Player = player;
				message = null;
			} else {
				message = "Purchase not completed: " + error;
			}
		});
	}
}
