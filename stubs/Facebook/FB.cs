// Stand-in for the Facebook SDK's FB and FBResult: a sign-in service whose user is named by the settings
// FB_STANDIN_USER_ID / FB_STANDIN_USER_NAME and recorded by the Graph stand-in, which answers its Graph requests.
using System;
using Facebook;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class FB
{
    public static string AppId { get { return "runner-standin-app"; } }
    public static string UserId { get; private set; } = "";
    public static string AccessToken { get; private set; }
    public static bool IsLoggedIn { get { return AccessToken != null; } }

    public static void Init(Action onInitComplete) { onInitComplete(); }

    public static void Login(string scope, Action<FBResult> callback)
    {
        UserId = Graph.SignIn();
        AccessToken = "standin-token-" + UserId;
        Debug.Log("FB.Login " + UserId + " (" + scope + ")");
        callback(new FBResult(null, null));
    }

    public static void Logout()
    {
        Debug.Log("FB.Logout " + UserId);
        UserId = "";
        AccessToken = null;
    }

    public static void API(string query, HttpMethod method, Action<FBResult> callback)
    {
        string text = Graph.Answer(query + (query.Contains("?") ? "&" : "?") + "access_token=" + AccessToken, method.ToString(), null);
        JToken error = text.StartsWith("{") ? JObject.Parse(text)["error"] : null;
        callback(new FBResult(text, error == null ? null : (string)error["message"]));
    }

    // Only the game over board's screenshot posts a form, and nothing starts it.
    public static void API(string query, HttpMethod method, Action<FBResult> callback, WWWForm form) { throw new NotSupportedException(); }

    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture)
    {
        Debug.Log("FB.Feed to '" + toId + "': " + linkName + " - " + linkDescription + " " + link + " " + picture);
    }
}

public class FBResult
{
    internal FBResult(string text, string error) { Text = text; Error = error; }
    public string Text { get; private set; }
    public string Error { get; private set; }
}
