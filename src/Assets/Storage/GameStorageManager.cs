/*
 * Keeps the game's saved state (player, settings, store items, challenges, score history and the
 * last Android purchase record) in a local iBoxDB database opened once through a lazily created
 * singleton. The constructor declares every table before opening the box, and every property and
 * method then reads or writes through that one box. The single-row records (settings, player,
 * purchase record) are returned as a fresh default object when nothing is stored, and their
 * setters choose between insert and update by probing for an existing key. Consumables are stored
 * one row per unit, so counting and using them means counting and deleting rows of a given type.
 */
using Assets.Scripts.Storage.Models;
using Assets.Storage.Models;
using GameStore;
using iBoxDB.LocalServer;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Storage
{
    public class GameStorageManager
    {
        const int databaseLocalAddress = 1478;
        const string DEBUG_TAG = "Assets.Storage.GameStorageManager => ";

        const string playerTableName = "Player";
		const string storeItemTableName = "StoreItem";
		const string settingsTableName = "Settings";
		const string challengeTableName = "Challenge";
        const string scoreHistoryTableName = "ScoreHistory";
        const string androidIAPTableName = "AndroidIAP";

        readonly DB server;
        readonly DB.AutoBox database;

        /// <summary>
        /// Created on first access to Instance, which is also when the database file is opened.
        /// </summary>
        private static GameStorageManager instance;
        public static GameStorageManager Instance {
			get {
				if (instance == null) {
					instance = new GameStorageManager();
				}
				return instance;
			}
		}

        private GameStorageManager()
        {
            // Files live under Unity's persistent data path, and the third argument is true only
            // when running on the WP8 player.
            server = new DB(databaseLocalAddress, Application.persistentDataPath, Application.platform == RuntimePlatform.WP8Player);
            // Tables are declared here, before MinConfig and Open, so the box is opened with every
            // table already defined.
            configureDatabase();
            server.MinConfig();
            database = server.Open();
        }
        
        public int ContinuesRemaining
        {
            get {
                // Each second-chance consumable is its own StoreItem row, so the number of
                // continues is the number of such rows.
                return GetTotalItemCount(GameStoreManager.StoreItemType.SecondChanceConsumable);
            }
        }

        private void configureDatabase()
		{
			server.EnsureTable<Player> (playerTableName, new string[]{ "Id" });
            server.EnsureTable<StoreItem>(storeItemTableName, new string[] { "Id" });
            server.EnsureParameters(storeItemTableName, 1);
            server.EnsureTable<Settings>(settingsTableName, new string[] { "Id" });
            server.EnsureParameters(settingsTableName, 1);
            server.EnsureTable<Challenge>(challengeTableName, new string[] { "Id" });
            server.EnsureParameters(challengeTableName, 1);
            server.EnsureTable<ScoreHistory>(scoreHistoryTableName, new string[] { "Id" });
            server.EnsureParameters(scoreHistoryTableName, 1);
            server.EnsureTable<AndroidIAP>(androidIAPTableName, new string[] { "Id" });
            server.EnsureParameters(androidIAPTableName, 1);
        }

        public Settings Settings
        {
            get
            {
                // When nothing is stored, a new unsaved Settings with HasPlayedTutorial false is
                // returned, so callers never get null.
                var settings = database.Select<Settings>("from Settings").FirstOrDefault();
                if (settings == null)
                {
                    settings = new Settings
                    {
                        HasPlayedTutorial = false
                    };
                }
                return settings;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                // Whether to insert or update depends only on whether a row with key 1 exists, not
                // on the Id of the value passed in.
                if (database.SelectKey<Settings>(settingsTableName, 1) == null)
                {
                    database.Insert<Settings>(settingsTableName, value);
                }
                else
                {
                    database.Update<Settings>(settingsTableName, value);
                }
            }
        }
        
        public Player Player
        {
            get
            {
                // The default player is not written to the database; it is saved only when
                // assigned back through the setter.
                var player = database.Select<Player>("from Player").FirstOrDefault();
                if (player == null)
                {
                    player = new Player
                    {
                        Id = 0,
                        Coins = 0,
                        Level = 0,
                        Name = playerTableName,
                        UserId = string.Empty,
                        DeviceId = string.Empty,
                        FacebookId = string.Empty
                    };
                }
                return player;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                // If the new value's Id is not stored yet, the current player's row is deleted
                // before the insert so only one player row remains. For example, with Id 5 stored
                // and a value with Id 7, row 5 is deleted and row 7 is inserted. When nothing is
                // stored, the getter's default Id 0 is passed to Delete.
                if (database.SelectKey<Player>(playerTableName, value.Id) == null)
                {
                    database.Delete(playerTableName, Player.Id);
                    database.Insert<Player>(playerTableName, value);
                }
                else
                {
                    database.Update<Player>(playerTableName, value);
                }
            }
        }

        public StoreItem[] StoreItems {
			get {
				return database.Select<StoreItem> ("from StoreItem").ToArray();
			}
		}

        public Challenge[] Challenges
        {
            get
            {
                return database.Select<Challenge>("from Challenge").ToArray();
            }
        }

        public ScoreHistory[] Scores
        {
            get
            {
                return database.Select<ScoreHistory>("from ScoreHistory").ToArray();
            }
        }

        public AndroidIAP LastAndroidIAP
        {
            get
            {
                var androidIAP = database.Select<AndroidIAP>("from AndroidIAP").FirstOrDefault();
                if (androidIAP == null)
                {
                    androidIAP = new AndroidIAP();
                }
                return androidIAP;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                // Same key-1 insert-or-update choice as the Settings setter.
                if (database.SelectKey<AndroidIAP>(androidIAPTableName, 1) == null)
                {
                    database.Insert<AndroidIAP>(androidIAPTableName, value);
                }
                else
                {
                    database.Update<AndroidIAP>(androidIAPTableName, value);
                }
            }
        }

        #region Database Operations
        
		public bool AddStoreItem(StoreItem item) 
		{
			return database.Insert ("StoreItem", item);
		}

        public bool AddScore(ScoreHistory item)
        {
            // Only after a successful insert is item.Id set to the largest Id among all stored
            // scores. For stored Ids 1, 2 and 3, item.Id becomes 3.
            bool result = database.Insert("ScoreHistory", item);
            if (result)
            {
                ScoreHistory[] scores = Scores;
                if (scores != null && scores.Length > 0)
                {
                    item.Id = scores.Select(s => s.Id).Max();
                }
            }
            return result;
        }
        
        public bool UpdatePowerUp(StoreItem item) 
		{
			return database.Update ("StoreItem", item);
		}

		public bool DeleteStoreItem(StoreItem item)
		{
			return database.Delete ("StoreItem", item.Id);
		}

        public bool DeleteScore(ScoreHistory item)
        {
            return database.Delete("ScoreHistory", item.Id);
        }

        public int GetTotalItemCount(GameStoreManager.StoreItemType itemType) 
		{
			// The enum's hash code is its underlying integer value, which is what StoreItem.Type
			// stores. When no row matches, Count gives 0.
			var items = Instance.StoreItems.Select(p => p).Where(p => p.Type == itemType.GetHashCode());
            if (items == null)
            {
                return 0;
            }
			return items.Count();
		}

        /// <summary>
        /// First throws if no row of this type exists, so a caller should check GetTotalItemCount
        /// or ContinuesRemaining before using a consumable. Using one deletes one matching row.
        /// </summary>
        public bool UseConsumable(GameStoreManager.StoreItemType itemType)
        {
            var items = Instance.StoreItems.Select(p => p).Where(p => p.Type == itemType.GetHashCode());
            return DeleteStoreItem(items.First());
        }
        
        public void AddChallenge(string facebookId)
        {
            // Existing challenges for the same id are removed first, so each call leaves a single
            // challenge row for a non-empty id. Nothing is removed for a null or empty id.
            RemoveChallenge(facebookId);
            Challenge challenge = new Challenge
            {
                FacebookId = facebookId,
                Date = DateTime.Now
            };
            database.Insert("Challenge", challenge);
        }

        public void RemoveChallenge(string facebookId)
        {
            // A null or empty id matches nothing and returns without reading the table.
            if (String.IsNullOrEmpty(facebookId))
            {
                return;
            }
            // Challenges is a new array built before any delete, so removing rows inside the loop
            // does not change what is being iterated.
            foreach (Challenge challenge in Challenges)
            {
                if (facebookId.Equals(challenge.FacebookId))
                {
                    RemoveChallenge(challenge);
                }
            }
        }

        public void RemoveChallenge(Challenge challenge)
        {
            // Deletes by primary key. If no row has that Id, nothing is removed.
            database.Delete("Challenge", challenge.Id);
        }
        
        #endregion
    }
}
