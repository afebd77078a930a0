/*
 * Turns a Graph scores response into ranked Score values for the given appId, in the order the
 * data array lists them. Load is a lazy iterator that reads each matching entry's score and its
 * user's id and name, and numbers positions as it goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FacebookGames.Models
{
    public struct Score
    {
        public readonly Int32 Position;
        public readonly Int32 Highscore;
        public readonly String PlayerId;
        public readonly String Name;

        private Score(Int32 position, Int32 score, String id, String name)
        {
            this.Position = position;
            this.Highscore = score;
            this.PlayerId = id;
            this.Name = name;
        }

        public static IEnumerable<Score> Load(JToken token, String appId)
        {
            if (token != null)
            {
                JArray scores = token.Value<JArray>("data");

                if (scores != null)
                {
                    // Only entries whose application id equals appId are ranked; others neither
                    // yield nor take a position.
                    IEnumerable<JToken> players = scores.Where((app) => (app.Value<JObject>("application") != null && app.Value<JObject>("application").Value<String>("id").Equals(appId)));

                    if (players != null)
                    {
                        int position = 0;
                        int lastScore = 0;
                        foreach (JToken player in players)
                        {
                            Int32 score = player.Value<Int32>("score");
                            String id = player.Value<JObject>("user").Value<String>("id");
                            String name = player.Value<JObject>("user").Value<String>("name");

                            // A score equal to the one before it keeps the same position, and a
                            // different score takes the next number; for example, 90, 90, 70 give
                            // positions 1, 1, 2.
                            yield return new Score((lastScore == score) ? position : ++position, score, id, name);
                            lastScore = score;
                        }
                    }
                }
            }
        }
    }
}
