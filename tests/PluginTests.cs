using System.Collections.Generic;
using System.Linq;
using System.Text;
using Facebook;
using FacebookGames;
using FacebookGames.Models;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The Facebook games API's requests as FacebookGameAPI builds and reads them, answered by the Graph stand-in.</summary>
public class PluginTests : EngineTest
{
    const string GraphUri = "https://graph.facebook.com/v2.0";

    static JToken Request(string method, string path, Dictionary<string, object> parameters)
    {
        parameters["access_token"] = FB.AccessToken;
        string answer = method == "GET"
            ? Graph.Answer(GraphUri + path + Util.EncodeDictionaryToQuery(parameters, true), method, null)
            : Graph.Answer(GraphUri + path, method, Util.EncodeDictionaryToQuery(parameters, false));
        return Util.DecodeResponseToJson(Encoding.UTF8.GetBytes(answer));
    }

    [Fact]
    public void PostedScoreIsKeptAndRankedAmongFriendsWithTiesSharingARank()
    {
        FB.Login("publish_actions,user_games_activity,friends_games_activity", r => { });
        Assert.Empty(Score.Load(Request("GET", "/me/scores", new Dictionary<string, object>()), FB.AppId));

        Assert.True((bool)Request("POST", "/me/scores", new Dictionary<string, object> { { "score", 1300 } }));

        Score mine = Score.Load(Request("GET", "/me/scores", new Dictionary<string, object>()), FB.AppId).Single();
        Assert.Equal(FB.UserId, mine.PlayerId);
        Assert.Equal(1300, mine.Highscore);
        var friends = Score.Load(Request("GET", "/" + FB.AppId + "/scores", new Dictionary<string, object>()), FB.AppId).ToList();
        Assert.Equal(new[] { 1, 2, 2, 3 }, friends.Select(s => s.Position));
        Assert.Equal(new[] { 2400, 1300, 1300, 600 }, friends.Select(s => s.Highscore));
        Assert.Contains(friends, s => s.PlayerId == FB.UserId);
    }
}
