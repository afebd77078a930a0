/*
 * Checks that Score.Load keeps only entries of the given application id and ranks them by score.
 */
using System.Linq;
using FacebookGames.Models;
using Newtonsoft.Json.Linq;
using Xunit;

public class FacebookScoreTests
{
    [Fact]
    public void ScoresOfThisAppAreRankedInOrderWithTiesSharingARank()
    {
        JToken answer = JToken.Parse(@"{ ""data"": [
            { ""user"": { ""id"": ""1"", ""name"": ""Ana"" }, ""score"": 2400, ""application"": { ""id"": ""app"" } },
            { ""user"": { ""id"": ""2"", ""name"": ""Ben"" }, ""score"": 1300, ""application"": { ""id"": ""app"" } },
            { ""user"": { ""id"": ""3"", ""name"": ""Cid"" }, ""score"": 9999, ""application"": { ""id"": ""other"" } },
            { ""user"": { ""id"": ""4"", ""name"": ""Dee"" }, ""score"": 1300, ""application"": { ""id"": ""app"" } },
            { ""user"": { ""id"": ""5"", ""name"": ""Eve"" }, ""score"": 600, ""application"": { ""id"": ""app"" } } ] }");

        // Entry 3 has application id "other", so it is dropped even though its 9999 is the highest
        // score.
        Score[] scores = Score.Load(answer, "app").ToArray();

        Assert.Equal(new[] { "1", "2", "4", "5" }, scores.Select(s => s.PlayerId));
        // Ties share a rank and the next score takes the next number: 2400 is 1, both 1300s are 2,
        // and 600 is 3, not 4.
        Assert.Equal(new[] { 1, 2, 2, 3 }, scores.Select(s => s.Position));
    }
}
