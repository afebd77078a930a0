/*
 * Holds the player's upgrade level for three power-ups, plus per-level tables of magnet radius and
 * of each power-up's duration. Load builds a model and fills the levels from the stored store
 * items. On any exception, it returns the model with every level left at 0.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GameStore;
using Assets.Storage;

public class PowerUpsDataModel
{
	public int magnetUpgradeLevel;
	public int frozenClockUpgradeLevel;
	public int doubleCoinsUpgradeLevel;
	/// <summary>
	/// The tables cover levels 0 to 3; for example, magnet level 2 gives radius 2 and duration 20.
	/// Indexing with a level outside 0–3 throws KeyNotFoundException.
	/// </summary>
	public Dictionary<int, float> magnetRadiusForLevel = new Dictionary<int, float> ( new Dictionary<int, float>{{0, 1f},{1,1.5f},{2, 2f},{3, 2.5f}});
	public Dictionary<int, float> magnetDurationForLevel = new Dictionary<int, float> ( new Dictionary<int, float>{{0, 10f},{1,15f},{2, 20f},{3, 25f}});
	public Dictionary<int, float> frozenClockDurationForLevel = new Dictionary<int, float> ( new Dictionary<int, float>{{0, 10f},{1,15f},{2, 20f},{3, 25f}});
	public Dictionary<int, float> doubleCoinsDurationForLevel = new Dictionary<int, float> ( new Dictionary<int, float>{{0, 10f},{1,15f},{2, 20f},{3, 25f}});

	public static PowerUpsDataModel Load() {
		PowerUpsDataModel powerUpsDataModel = new PowerUpsDataModel ();
		try {
			Assets.Storage.Models.StoreItem[] data = GameStorageManager.Instance.StoreItems;
			powerUpsDataModel.LoadData(data);
		} catch (System.Exception) {
		}
		return powerUpsDataModel;
	}

	public void LoadData(Assets.Storage.Models.StoreItem[] data) {
		if (data.Length > 0) {
            for (int i=0; i<data.Length; i++){
                // Each item's type is converted by name into StoreItemType. Types other than these
                // three are ignored, and a later item of the same type overwrites an earlier one.
                GameStoreManager.StoreItemType itemType =  (GameStoreManager.StoreItemType)  System.Enum.Parse(typeof(GameStoreManager.StoreItemType),data[i].Type.ToString());
                if (itemType == GameStoreManager.StoreItemType.MagnetPowerUp ) {
                    magnetUpgradeLevel = data[i].LevelIndex;
                } else if (itemType == GameStoreManager.StoreItemType.DoubleCoinsPowerUp) {
                    doubleCoinsUpgradeLevel = data[i].LevelIndex;
                } else if (itemType == GameStoreManager.StoreItemType.TimeFreezePowerUp) {
                    frozenClockUpgradeLevel = data[i].LevelIndex;
                } 
		    }
        }else{
            magnetUpgradeLevel = 0;
            frozenClockUpgradeLevel = 0;
            doubleCoinsUpgradeLevel = 0;
        }
	}
}
