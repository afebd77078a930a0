// Stand-in for Facebook's Graph API service: answers, in process, the Graph addresses the game calls
// (the user, scores, friends' scores, achievements, pictures) from data kept as JSON in the persistent
// data folder. It records there each user that signs in; a user's friends are the other users recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook
{
    public static class Graph
    {
        /// <summary>The address prefix the Graph stand-in answers.</summary>
        public const string Address = "https://graph.facebook.com/";

        static string StandInUserId { get { return Environment.GetEnvironmentVariable("FB_STANDIN_USER_ID") ?? "1000"; } }
        static string StandInUserName { get { return Environment.GetEnvironmentVariable("FB_STANDIN_USER_NAME") ?? "Player One"; } }

        class Data
        {
            public Dictionary<string, string> Users = new Dictionary<string, string>();
            public Dictionary<string, int> Scores = new Dictionary<string, int>();
            public Dictionary<string, List<string>> Achievements = new Dictionary<string, List<string>>();
        }

        static string DataFile { get { return Path.Combine(Application.persistentDataPath, "facebook-graph.json"); } }

        static Data Load() { return File.Exists(DataFile) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(DataFile)) : new Data(); }

        static void Save(Data data) { File.WriteAllText(DataFile, JsonConvert.SerializeObject(data, Formatting.Indented)); }

        /// <summary>Records the user the settings name as signed in and answers their id.</summary>
        public static string SignIn()
        {
            Data data = Load();
            data.Users[StandInUserId] = StandInUserName;
            Save(data);
            return StandInUserId;
        }

        /// <summary>Answers a Graph request: a full address or an FB.API path, its method ("GET"/"POST") and form body.</summary>
        public static string Answer(string url, string method, string body)
        {
            string path = url.StartsWith(Address) ? url.Substring(Address.Length) : url;
            var args = new Dictionary<string, string>();
            int q = path.IndexOf('?');
            if (q >= 0) { Parse(path.Substring(q + 1), args); path = path.Substring(0, q); }
            if (body != null) Parse(body, args);
            string[] parts = Regex.Replace(path.Trim('/'), @"^v\d+\.\d+/", "").Split('/');

            string token;
            if (!args.TryGetValue("access_token", out token) || token != FB.AccessToken)
                return Error(190, "Invalid OAuth access token.");
            Data data = Load();
            string id = parts[0] == "me" ? FB.UserId : parts[0];
            string edge = parts.Length == 2 ? parts[1] : parts.Length == 1 ? "" : null;
            bool post = method == "POST";

            // Graph's app scores cover the player and their friends who play; this stub answers
            // every recorded user's score, highest first.
            if (edge == "scores" && id == FB.AppId && !post)
                return Scores(data, data.Scores.Keys.OrderByDescending(u => data.Scores[u]));
            string name = NameOf(data, id);
            if (name == null) return Error(803, "Some of the aliases you requested do not exist: " + parts[0]);

            if (edge == "" && !post) return JsonConvert.SerializeObject(new { id, name });
            if (edge == "picture" && !post)
            {
                Debug.Log("Facebook Graph stand-in: picture of " + name);
                // The real picture edge answers image data; this stub answers only a line of text
                // naming the user.
                return "picture of " + name;
            }
            if (edge == "scores" && !post) return Scores(data, data.Scores.ContainsKey(id) ? new[] { id } : new string[0]);
            if (edge == "scores" && id == FB.UserId)
            {
                // A POST without a score argument throws a KeyNotFoundException here, where Graph
                // answers an error.
                data.Scores[id] = int.Parse(args["score"]);
                Save(data);
                return "true";
            }
            List<string> earned;
            if (!data.Achievements.TryGetValue(id, out earned)) data.Achievements[id] = earned = new List<string>();
            if (edge == "achievements" && !post)
                return JsonConvert.SerializeObject(new { data = earned.Select(u => new { application = new { id = FB.AppId }, data = new { achievement = new { id = u, title = u, url = u } } }) });
            if (edge == "achievements" && id == FB.UserId)
            {
                if (earned.Contains(args["achievement"])) return Error(3501, "User is already associated to the achievement.");
                earned.Add(args["achievement"]);
                Save(data);
                return JsonConvert.SerializeObject(new { id = id + "_" + earned.Count });
            }
            return Error(2500, "Unknown path components: /" + path);
        }

        static string Scores(Data data, IEnumerable<string> users)
        {
            return JsonConvert.SerializeObject(new
            {
                data = users.Select(u => new
                {
                    user = new { id = u, name = NameOf(data, u) },
                    score = data.Scores[u],
                    application = new { id = FB.AppId },
                })
            });
        }

        static string NameOf(Data data, string id)
        {
            string name;
            return data.Users.TryGetValue(id, out name) ? name : null;
        }

        static void Parse(string query, Dictionary<string, string> args)
        {
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) args[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
        }

        static string Error(int code, string message)
        {
            Debug.Log("Facebook Graph stand-in: " + message);
            return JsonConvert.SerializeObject(new { error = new { message, type = "OAuthException", code } });
        }
    }
}
