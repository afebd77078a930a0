/*
 * Keeps the locally stored player in step with a remote server. SyncPlayer asks the Android push
 * plugin for a user id and a device id, and once both callbacks have fired it either stores the
 * blank ids locally or fetches the server profile, merges it with the local level and coins, then
 * uploads stored scores and registers a push token. UpdatePlayer writes to local storage first and
 * then sends the same fields to the server. All calls go through one ServerHandler and the storage
 * singleton, both held by the lazily created instance.
 */
using System;
using System.Linq;
using UnityEngine;
using Assets.Storage;
using Assets.Storage.Models;
using Assets.PushNotification;
using Newtonsoft.Json.Linq;
using Bitrave.Azure;

namespace GameSync
{
    /// <summary>
    /// Game sync manager
    /// </summary>
    public class GameSyncManager
    {
        #region Static Members

        private const string pushNotificationChannelName = "SelveFenChannel";

        private const string DEBUG_TAG = "GameSync.GameSyncManager => ";

        #endregion

        #region Members

        private ServerHandler server;
        private GameStorageManager storage;

        /// <summary>
        /// Set the first time ids come back empty, so the account prompt is shown at most once per
        /// manager instance.
        /// </summary>
        private bool accountNotificationReceived = false;

        #endregion

        #region Singleton

        private GameSyncManager()
        {
            server = new ServerHandler();
            storage = GameStorageManager.Instance;
        }

        static GameSyncManager instance;

        public static GameSyncManager Instance
        {
            get
            {
                // Built on first access, and the constructor reads GameStorageManager.Instance at
                // that moment.
                if (instance == null)
                {
                    instance = new GameSyncManager();
                }
                return instance;
            }
        }

        #endregion

        #region Public

        public void UpdatePlayer(Assets.Storage.Models.Player playerUpdates)
        {
            // The local copy is kept whatever the server returns, since the response callback does
            // nothing.
            storage.Player = playerUpdates;

            server.UpdatePlayer(new Player
                {
                    Id = playerUpdates.Id,
                    Name = playerUpdates.Name,
                    Coins = playerUpdates.Coins,
                    Level = playerUpdates.Level,
                    FacebookId = playerUpdates.FacebookId,
                    UserId = playerUpdates.UserId,
                    DeviceId = playerUpdates.DeviceId,
                    NotificationEnabled = playerUpdates.NotificationEnabled
                },
                (response) => { }
            );
        }

        public void UpdatePlayerPushNotificationToken()
        {
            // The handler stays attached until a non-empty token arrives, so a later token can
            // still be delivered. Empty tokens are passed on but dropped by updatePlayerPushToken.
            AndroidPushNotification.TokenUpdated = (token) =>
            {
                if (!string.IsNullOrEmpty(token))
                {
                    AndroidPushNotification.TokenUpdated = null;
                }
                updatePlayerPushToken(token);
            };
            AndroidPushNotification.GetChannelUri("YOUR_GCM_SENDER_ID");
        }

        private void updatePlayerPushToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            var player = storage.Player;

            // An Id of 0 means the player has no server profile yet. Without a device id the token
            // cannot be tied to a device, so nothing is sent in either case.
            if (player.Id == 0 || string.IsNullOrEmpty(player.DeviceId))
            {
                return;
            }

            server.UpdatePlayerNotificationToken(
                player.Id,
                token,
                player.DeviceId,
                (response) => { }
            );
        }

        public void SyncPlayer(Action callback)
        {
            var userId = string.Empty;
            var deviceId = string.Empty;

            // Each callback clears its own plugin handler and sets its flag, then calls syncPlayer
            // only if the other flag is already set. Whichever id arrives second triggers the one
            // sync, in either order. For example, if the device id comes first, deviceIdReceived
            // is true and userIdReceived is false, so nothing runs; when the user id then arrives,
            // both flags are true and the sync starts.
            bool userIdReceived = false;
            bool deviceIdReceived = false;

            AndroidPushNotification.UserIdReceived = (id) =>
            {
                AndroidPushNotification.UserIdReceived = null;
                userId = id;
                userIdReceived = true;

                if (deviceIdReceived) { syncPlayer(userId, deviceId, callback); }
            };

            AndroidPushNotification.DeviceIdReceived = (id) =>
            {
                AndroidPushNotification.DeviceIdReceived = null;
                deviceId = id;
                deviceIdReceived = true;

                if (userIdReceived) { syncPlayer(userId, deviceId, callback); }
            };

            AndroidPushNotification.GetUserId();
            AndroidPushNotification.GetDeviceId();
        }

        private void syncPlayer(string userId, string deviceId, Action callback)
        {
            // With either id missing, the ids, possibly empty, are saved on the local player and
            // the callback runs without contacting the server.
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(deviceId))
            {
                if (!accountNotificationReceived)
                {
                    accountNotificationReceived = true;
                    NotificationsManager.Instance.MessageBox("Add your Google account to synchronize game data.", null);
                }

                var playerBlank = storage.Player;
                playerBlank.UserId = userId;
                playerBlank.DeviceId = deviceId;
                storage.Player = playerBlank;

                if(callback != null) callback();

                return;
            }

            server.GetPlayerProfile(
                userId,
                deviceId,
                (response) =>
                {
                    // Name, ids and the notification flag come from the server, while Level and
                    // Coins keep their local values. On a failed status or no data the local
                    // player is left unchanged, but the callback still runs.
                    if (response.Status == AzureResponseStatus.OK && response.ResponseData != null)
                    {
                        var player = storage.Player;
                        var playerResponse = response.ResponseData;

                        var updatedPlayer = new Assets.Storage.Models.Player
                        {
                            Id = playerResponse.Value<int>("Id"),
                            Name = playerResponse.Value<string>("Name"),
                            Level = player.Level,
                            Coins = player.Coins,
                            UserId = playerResponse.Value<string>("UserId"),
                            DeviceId = playerResponse.Value<string>("DeviceId"),
                            FacebookId = playerResponse.Value<string>("FacebookId"),
                            NotificationEnabled = playerResponse.Value<bool>("NotificationEnabled")
                        };

                        storage.Player = updatedPlayer;

                        // Both follow-up steps run after storage.Player holds the server Id,
                        // because each returns early when the Id is 0.
                        syncPlayerScores();
                        UpdatePlayerPushNotificationToken();
                    }
                    
                    if(callback != null) callback();
                }
            );
        }

        private void syncPlayerScores()
        {
            var player = storage.Player;
            if (player.Id == 0)
            {
                return;
            }

            var history = storage.Scores;
            if (history != null && history.Length > 0)
            {
                // Only the first stored score is sent. On OK it is deleted and the method calls
                // itself, so scores go up one per request until the list is empty or a request
                // fails. Any scores left stay stored for the next sync. Each upload uses the
                // player's current level, not a level saved with the score.
                var lastScore = history.FirstOrDefault();
                server.UpdatePlayerScore(
                    player.Id,
                    lastScore.Score,
                    player.Level,
                    lastScore.Date,
                    (status) =>
                    {
                        if (status == AzureResponseStatus.OK)
                        {
                            storage.DeleteScore(lastScore);
                            syncPlayerScores();
                        }
                    }
                );
            }
        }

        #endregion
    }
}
