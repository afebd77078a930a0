// Stand-in for the game's Azure mobile service, reached through the Bitrave plug-in's AzureMobileServices:
// no server can be had, so this keeps the service's tables (players, scores, challenges, notification
// tokens) as JSON in the persistent data folder and answers the custom APIs the game's ServerHandler
// calls by computing from them, one frame later, as a reply from the network would come.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Bitrave.Azure
{
    public class AzureMobileServices : IAzureMobileServices
    {
        /// <summary>Rows in the page around a player's own row.</summary>
        const int PageSize = 50;
        /// <summary>The game names no failure status: a refused request answers this one, which is not OK.</summary>
        const AzureResponseStatus Refused = (AzureResponseStatus)1;

        /// <summary>The leagues by minimum score, from the best down, as the game's LibraryManager holds them; a score under the last has none.</summary>
        static readonly (int minimum, string name)[] leagues =
        {
            (50000, "Sapphire"), (30000, "Platine"), (20000, "Gold"), (15000, "Silver"), (10000, "Bronze"), (7500, "Cooper"),
            (5000, "Iron"), (3000, "Jalremex"), (2000, "Wolfhound"), (1000, "Husky"), (500, "Beagle"), (250, "Pug"),
        };

        class PlayerRow
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public int Coins { get; set; }
            public int Level { get; set; }
            public string UserId { get; set; }
            public string DeviceId { get; set; }
            public string FacebookId { get; set; }
            public bool NotificationEnabled { get; set; }
        }
        class ScoreRow { public int PlayerId { get; set; } public int Score { get; set; } public int Level { get; set; } public DateTime Date { get; set; } }
        class ChallengeRow { public string PlayerName { get; set; } public string FacebookId { get; set; } public DateTime Date { get; set; } }
        class TokenRow { public int PlayerId { get; set; } public string Token { get; set; } public string DeviceId { get; set; } public int Platform { get; set; } }
        class Tables
        {
            public List<PlayerRow> Players = new List<PlayerRow>();
            public List<ScoreRow> Scores = new List<ScoreRow>();
            public List<ChallengeRow> Challenges = new List<ChallengeRow>();
            public List<TokenRow> Tokens = new List<TokenRow>();
        }

        public AzureMobileServices(string applicationUrl, string applicationKey) { }

        public void GetCustomAPI(string api, Dictionary<string, object> parameters, Action<AzureResponse<JToken>> callback)
        {
            Reply("GET", api, JObject.FromObject(parameters), (status, data) => callback(new AzureResponse<JToken>(status, data)));
        }

        public void GetCustomAPI<T>(string api, Dictionary<string, object> parameters, Action<AzureResponse<T>> callback) where T : class
        {
            Reply("GET", api, JObject.FromObject(parameters), (status, data) => callback(new AzureResponse<T>(status, data == null ? null : data.ToObject<T>())));
        }

        public void PostCustomAPI<T>(string api, T value, Action<AzureResponse<string>> callback) where T : class
        {
            Reply("POST", api, JObject.FromObject(value), (status, data) => callback(new AzureResponse<string>(status, data == null ? null : data.ToString(Formatting.None))));
        }

        public void PostCustomAPI(string api, Dictionary<string, object> parameters, Action<AzureResponse<string>> callback)
        {
            PostCustomAPI<Dictionary<string, object>>(api, parameters, callback);
        }

        // The game's ServerHandler calls only the custom APIs above.
        public bool Initialised() { throw new NotSupportedException(); }
        public void Insert<T>(T item, Action<AzureResponse<T>> callback = null) where T : class { throw new NotSupportedException(); }
        public void Where<T>(Expression<Func<T, bool>> predicate, Action<AzureResponse<T[]>> callback) where T : class { throw new NotSupportedException(); }
        public void GetCustomAPI(string api, Action<AzureResponse<string>> callback) { throw new NotSupportedException(); }
        public void GetCustomAPI<T>(string api, Action<AzureResponse<T[]>> callback) where T : class { throw new NotSupportedException(); }

        static string DataFile { get { return Path.Combine(Application.persistentDataPath, "azure-mobile-services.json"); } }

        /// <summary>Answers on the next frame, from the tables as they are then.</summary>
        static void Reply(string method, string api, JObject args, Action<AzureResponseStatus, JToken> callback)
        {
            Replies.NextFrame(() =>
            {
                Tables tables = File.Exists(DataFile) ? JsonConvert.DeserializeObject<Tables>(File.ReadAllText(DataFile)) : new Tables();
                JToken data;
                bool done = Answer(tables, method + " " + api, args, out data);
                if (done) File.WriteAllText(DataFile, JsonConvert.SerializeObject(tables, Formatting.Indented));
                callback(done ? AzureResponseStatus.OK : Refused, data);
            });
        }

        /// <summary>Runs one custom API on the tables; false when the service refuses it (an unknown player, an unknown API).</summary>
        static bool Answer(Tables tables, string request, JObject args, out JToken data)
        {
            data = null;
            PlayerRow player = tables.Players.FirstOrDefault(p => p.Id == (int?)args["playerId"] || (request == "POST player" && p.Id == (int)args["Id"]));
            switch (request)
            {
                case "GET player":
                    player = tables.Players.FirstOrDefault(p => p.UserId == (string)args["userId"]);
                    if (player == null)
                    {
                        // A new player gets notifications, as the game turns them on at its first start.
                        player = new PlayerRow { Id = tables.Players.Select(p => p.Id).DefaultIfEmpty().Max() + 1, UserId = (string)args["userId"], NotificationEnabled = true };
                        player.Name = "Player " + player.Id;
                        tables.Players.Add(player);
                    }
                    player.DeviceId = (string)args["deviceId"];
                    data = JObject.FromObject(player);
                    return true;
                case "POST player":
                    if (player == null) return false;
                    tables.Players[tables.Players.IndexOf(player)] = args.ToObject<PlayerRow>();
                    return true;
                case "POST score":
                    if (player == null) return false;
                    tables.Scores.Add(args.ToObject<ScoreRow>());
                    return true;
                case "POST notificationtoken":
                    if (player == null) return false;
                    tables.Tokens.RemoveAll(t => t.PlayerId == player.Id && t.DeviceId == (string)args["deviceId"]);
                    tables.Tokens.Add(args.ToObject<TokenRow>());
                    return true;
                case "POST challenge":
                    tables.Challenges.Add(new ChallengeRow { PlayerName = (string)args["playerName"], FacebookId = (string)args["facebookId"], Date = DateTime.Now });
                    return true;
                case "GET ranking":
                    data = Ranking(tables, args);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each player's best score in the mode's window (0 global: all; 1 monthly: since the 1st of this
        /// month; 2 weekly: since this Monday), highest first. Rows are counted from 1; equal scores share a
        /// position. The rows asked for, or with no rows asked, the page around the player's own row.
        /// </summary>
        static JArray Ranking(Tables tables, JObject args)
        {
            DateTime now = DateTime.Now, from = DateTime.MinValue;
            if ((int)args["mode"] == 1) from = new DateTime(now.Year, now.Month, 1);
            if ((int)args["mode"] == 2) from = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
            var best = tables.Scores.Where(s => s.Date >= from).GroupBy(s => s.PlayerId)
                .Select(g => new { Player = tables.Players.First(p => p.Id == g.Key), Score = g.Max(s => s.Score) })
                .OrderByDescending(r => r.Score).ThenBy(r => r.Player.Id).ToList();

            int first, last;
            if (args["minimumRow"] != null)
            {
                first = (int)args["minimumRow"];
                last = (int)args["maximumRow"];
            }
            else
            {
                int own = best.FindIndex(r => r.Player.Id == (int)args["playerId"]) + 1;
                first = Math.Max(1, own - PageSize / 2);
                last = first + PageSize - 1;
            }

            var rows = new JArray();
            int position = 0;
            for (int i = 0; i < best.Count; i++)
            {
                if (i == 0 || best[i].Score != best[i - 1].Score) position++;
                if (i + 1 < first || i + 1 > last) continue;
                rows.Add(JObject.FromObject(new
                {
                    League = leagues.FirstOrDefault(l => best[i].Score >= l.minimum).name ?? "None",
                    best[i].Score,
                    best[i].Player.Name,
                    Position = position,
                    RowNumber = i + 1,
                    Player = best[i].Player.Id,
                }));
            }
            return rows;
        }

        /// <summary>A hidden object, kept across scenes, whose coroutines run the replies on the next frame.</summary>
        class Replies : MonoBehaviour
        {
            static Replies runner;

            internal static void NextFrame(Action reply)
            {
                if (runner == null)
                {
                    var go = new GameObject("AzureMobileServices");
                    DontDestroyOnLoad(go);
                    runner = go.AddComponent<Replies>();
                }
                runner.StartCoroutine(Later(reply));
            }

            static IEnumerator Later(Action reply)
            {
                int frame = Time.frameCount;
                while (Time.frameCount == frame) yield return null;
                reply();
            }
        }
    }
}
