using System;
using System.Collections.Generic;
using Assets.Leaderboards;
using Assets.Storage.Models;
using Bitrave.Azure;
using Newtonsoft.Json.Linq;

namespace GameSync
{
    /// <summary>
    /// The game's mobile service: every call goes to one of its custom APIs and answers through the
    /// callback, in a later frame.
    /// </summary>
    public class ServerHandler
    {
        private const string applicationUrl = "https://selvefen-infinity.azure-mobile.example/";
        private const string applicationKey = "YOUR_AZURE_APPLICATION_KEY";

        private readonly IAzureMobileServices service;

        public ServerHandler()
        {
            service = new AzureMobileServices(applicationUrl, applicationKey);
        }

        /// <summary>
        /// The server finds the player by the device's user id, or creates one, and answers the
        /// profile (Id, Name, UserId, DeviceId, FacebookId, NotificationEnabled).
        /// </summary>
        public void GetPlayerProfile(string userId, string deviceId, Action<AzureResponse<JToken>> callback)
        {
            service.GetCustomAPI("player", new Dictionary<string, object>
                {
                    { "userId", userId },
                    { "deviceId", deviceId }
                },
                callback);
        }

        public void UpdatePlayer(Player player, Action<AzureResponse<string>> callback)
        {
            service.PostCustomAPI<Player>("player", player, callback);
        }

        public void UpdatePlayerNotificationToken(int playerId, string token, string deviceId, Action<AzureResponse<string>> callback)
        {
            service.PostCustomAPI("notificationtoken", new Dictionary<string, object>
                {
                    { "playerId", playerId },
                    { "token", token },
                    { "deviceId", deviceId },
                    { "platform", (int)PlatformType.Android }
                },
                callback);
        }

        /// <summary>
        /// A score made now.
        /// </summary>
        public void UpdatePlayerScore(int playerId, int score, int level, Action<AzureResponseStatus> callback)
        {
            UpdatePlayerScore(playerId, score, level, DateTime.Now, callback);
        }

        /// <summary>
        /// The date places the score in the monthly and weekly rankings.
        /// </summary>
        public void UpdatePlayerScore(int playerId, int score, int level, DateTime date, Action<AzureResponseStatus> callback)
        {
            service.PostCustomAPI("score", new Dictionary<string, object>
                {
                    { "playerId", playerId },
                    { "score", score },
                    { "level", level },
                    { "date", date }
                },
                (response) => callback(response.Status));
        }

        public void ChallengePlayer(string playerName, string facebookId, Action<AzureResponseStatus> callback)
        {
            service.PostCustomAPI("challenge", new Dictionary<string, object>
                {
                    { "playerName", playerName },
                    { "facebookId", facebookId }
                },
                (response) => callback(response.Status));
        }

        /// <summary>
        /// The page of rows around the player's own row.
        /// </summary>
        public void GetRanking(RankingMode mode, int playerId, Action<RankingData[]> callback)
        {
            getRanking(new Dictionary<string, object> { { "mode", (int)mode }, { "playerId", playerId } }, callback);
        }

        /// <summary>
        /// Rows minimumRow to maximumRow, counted from 1.
        /// </summary>
        public void GetRanking(RankingMode mode, int minimumRow, int maximumRow, Action<RankingData[]> callback)
        {
            GetRanking(mode, minimumRow, maximumRow, 0, callback);
        }

        public void GetRanking(RankingMode mode, int minimumRow, int maximumRow, int playerId, Action<RankingData[]> callback)
        {
            getRanking(new Dictionary<string, object>
                {
                    { "mode", (int)mode },
                    { "minimumRow", minimumRow },
                    { "maximumRow", maximumRow },
                    { "playerId", playerId }
                },
                callback);
        }

        /// <summary>
        /// A failed request answers null, which the screen reports as a ranking that could not be
        /// loaded.
        /// </summary>
        private void getRanking(Dictionary<string, object> parameters, Action<RankingData[]> callback)
        {
            service.GetCustomAPI<RankingData[]>("ranking", parameters, (response) =>
            {
                callback(response.Status == AzureResponseStatus.OK ? response.ResponseData : null);
            });
        }
    }
}
