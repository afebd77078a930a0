/*
 * Turns a Graph achievements response into Achievement values, keeping only entries whose
 * application id equals the given appId. Load is a lazy iterator: it walks the data array only
 * when enumerated, skips entries without a data or achievement object, and yields the id, title
 * and URL of the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FacebookGames.Models
{
    public struct Achievement
    {
        public readonly String Id;
        public readonly String Title;
        public readonly Uri Url;

        public Achievement(String id, String title, Uri url)
        {
            this.Id = id;
            this.Title = title;
            this.Url = url;
        }

        public static IEnumerable<Achievement> Load(JToken token, String appId)
        {
            if (token != null)
            {
                JArray achievements = token.Value<JArray>("data");

                if (achievements != null)
                {
                    // Entries with no application object are dropped before any id comparison.
                    IEnumerable<JToken> playerAchievements = achievements.Where((app) => (app.Value<JObject>("application") != null && app.Value<JObject>("application").Value<String>("id").Equals(appId)));

                    if (playerAchievements != null)
                    {
                        foreach (JToken achievementItem in playerAchievements)
                        {
                            JToken achievementData = achievementItem.Value<JToken>("data");

                            if (achievementData != null)
                            {
                                JToken achievement = achievementData.Value<JToken>("achievement");

                                if (achievement != null)
                                {
                                    // The url is parsed with UriKind.Absolute, so a relative url
                                    // throws a UriFormatException when enumeration reaches that
                                    // item.
                                    yield return new Achievement(achievement.Value<String>("id"), achievement.Value<String>("title"), new Uri(achievement.Value<String>("url"), UriKind.Absolute));
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
