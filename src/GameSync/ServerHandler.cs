using System;
using Assets.Leaderboards;
using Assets.Storage.Models;
using Bitrave.Azure;
using Newtonsoft.Json.Linq;

// SKELETON: members as called; the server developer replaces this file.
namespace GameSync
{
	public class ServerHandler
	{
		public void GetPlayerProfile(string userId, string deviceId, Action<AzureResponse<JToken>> callback) { }
		public void UpdatePlayer(Player player, Action<AzureResponse<string>> callback) { }
		public void UpdatePlayerNotificationToken(int playerId, string token, string deviceId, Action<AzureResponse<string>> callback) { }
		public void UpdatePlayerScore(int playerId, int score, int level, Action<AzureResponseStatus> callback) { }
		public void UpdatePlayerScore(int playerId, int score, int level, DateTime date, Action<AzureResponseStatus> callback) { }
		public void ChallengePlayer(string playerName, string facebookId, Action<AzureResponseStatus> callback) { }
		public void GetRanking(RankingMode mode, int playerId, Action<RankingData[]> callback) { }
		public void GetRanking(RankingMode mode, int minimumRow, int maximumRow, Action<RankingData[]> callback) { }
		public void GetRanking(RankingMode mode, int minimumRow, int maximumRow, int playerId, Action<RankingData[]> callback) { }
	}
}
