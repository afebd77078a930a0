/*
 * Wraps Facebook Graph API calls for scores, achievements and profile pictures, and runs each HTTP
 * request as a Unity coroutine on the supplied MonoBehaviour. Each public method clears the shared
 * parameters dictionary, adds its own fields, then passes a URL and a result callback to call.
 * call adds the access token, puts the parameters in the query for GET or in a form body
 * otherwise, and starts startCoroutine. startCoroutine builds the WWW request and waits through
 * startRequest. getResponseCallback then decodes the bytes by the expected ResponseType before the
 * handler built in call separates Graph error objects from successes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FacebookGames.Models;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = System.Object;

namespace FacebookGames
{
    /// <summary>
    /// Facebook API for Games.
    /// </summary>
    public class FacebookGameAPI
    {
		public const string ApplicationPermissions = "publish_actions,user_games_activity,friends_games_activity";
		public const string SiteUrl = "http://game-site.example";
		public const string ShareUrl = "http://game-site.example/share.jpg";
		public const string GameName = "SelveFen Infinity";
        #region nested types
        /// <summary>
        /// Only GET and POST become real WWW verbs; PUT and DELETE are sent as POST with a method
        /// field added in call.
        /// </summary>
        private enum HttpMethod
        {
            GET,
            POST,
            PUT,
            DELETE,
        }

        /// <summary>
        /// GetPlayerPhotoUri lower-cases the name to form the type query value, so Square is sent
        /// as square.
        /// </summary>
        public enum PictureType
        {
            Square,
            Small,
            Normal,
            Large
        }

        /// <summary>
        /// Chooses how getResponseCallback first decodes the body; String shares the default branch
        /// there with Boolean.
        /// </summary>
        public enum ResponseType
        {
            JSON,
            Boolean,
            String,
            Picture
        }

        /// <summary>
        /// Values match the numeric code of a Graph error object, because call casts that code
        /// straight to this enum; a code not listed here becomes an unnamed enum value, not
        /// Unknown.
        /// </summary>
        public enum ErrorType
        {
            Unknown = 0,
            TokenExpired = 190,
            UserAlreadyEarnedAchievement = 3501,
        }

        /// <summary>
        /// Passed to every handler; Result may be a JToken, Boolean, string, Texture2D or byte
        /// array depending on decoding, and is null when Failed is set.
        /// </summary>
        public struct Request
        {
            public readonly object Result;
            public readonly Boolean Failed;
            public readonly Boolean Canceled;
            public readonly ResponseType ResponseType;

            public Request(object result, Boolean failed, Boolean canceled, ResponseType responseType)
            {
                this.Result = result;
                this.Failed = failed;
                this.Canceled = canceled;
                this.ResponseType = responseType;
            }
        }

        /// <summary>
        /// Carries one request through the coroutine chain; HasResponse is the flag startRequest
        /// sets and startCoroutine waits on.
        /// </summary>
        private class RequestState : IDisposable
        {
            /// <summary>
            /// Counted against Time.time, which is scaled game time, so the clock stops while
            /// timeScale is zero.
            /// </summary>
            public const Single TimeOut = 10f;

            public WWW WebRequest;
            public HttpMethod HttpMethod;
            public Action<Request> Handler;
            public Byte[] SendData;
            public ResponseType ResponseType;
            public Boolean HasResponse;

            public RequestState(WWW webRequest, HttpMethod httpMethod, Action<Request> handler, Byte[] sendData, ResponseType responseType)
            {
                this.WebRequest = webRequest;
                this.HttpMethod = httpMethod;
                this.Handler = handler;
                this.SendData = sendData;
                this.ResponseType = responseType;
                this.HasResponse = false;
            }

            /// <summary>
            /// Releases the WWW and drops the handler and body; getResponseCallback calls it after
            /// the handler runs.
            /// </summary>
            public void Dispose()
            {
                if (this.WebRequest != null)
                {
                    this.WebRequest.Dispose();
                    this.WebRequest = null;
                }

                this.Handler = null;
                this.SendData = null;

                GC.SuppressFinalize(this);
            }
        }
        #endregion

        private const String DEBUG_TAG = "FacebookGames.FacebookGameAPI => ";
        private const String FACEBOOK_GRAPH_URI = "https://graph.facebook.com/v2.0";
        private const String FACEBOOK_MY_SCORE = "/me/scores";
        private const String FACEBOOK_MY_ACHIEVEMENTS = "/me/achievements";
        private const String ACCESS_TOKEN_KEY = "access_token";

        /// <summary>
        /// Built from appId in the constructor, so friends' scores are read from the app's scores
        /// edge rather than from /me.
        /// </summary>
        private readonly String FACEBOOK_FRIENDS_SCORE;
        private readonly MonoBehaviour script;
        private readonly String appId;
        private readonly String accessToken;
        /// <summary>
        /// Shared by all calls: each public method clears and refills it right before call reads
        /// it, and call adds the token and any method override.
        /// </summary>
        private readonly Dictionary<String, Object> parameters = new Dictionary<String, Object>();

        public FacebookGameAPI(MonoBehaviour script, String appId, String accessToken)
        {
            this.script = script;
            this.appId = appId;
            this.accessToken = accessToken;
            this.FACEBOOK_FRIENDS_SCORE = String.Format("/{0}/scores", appId);
        }

		/// <summary>
		/// Passes an empty target id and caption to FB.Feed; nothing here goes through call, the
		/// access token or a callback.
		/// </summary>
		public void OpenFeedDialog(string link, string picture, string name, string description) {
			FB.Feed(
				toId: string.Empty,
				link: link,
				linkName: name,
				linkCaption: string.Empty,
				linkDescription: description,
				picture: picture);
		}

        /// <summary>
        /// redirect=true asks Graph to answer with the image itself; for example (id, Large, 0, 0)
        /// gives a path ending in type=large&amp;redirect=true with no size fields.
        /// </summary>
        public static String GetPlayerPhotoUri(String userId, PictureType type, Int32 width, Int32 height)
        {
            String requestUri = FACEBOOK_GRAPH_URI + String.Format("/{0}/picture?type={1}&redirect=true", userId, type.ToString().ToLower());

            // Both sizes must be positive; a single positive dimension is ignored.
            if (width > 0 && height > 0)
            {
                requestUri += String.Format("&width={0}&height={1}", width, height);
            }

            return requestUri;
        }

        /// <summary>
        /// The picture URL already has a query, so call appends the token after an ampersand. If
        /// decoding produced something other than a texture, success receives null.
        /// </summary>
        public void GetPlayerPhoto(String userId, PictureType type, Action<Texture2D> success, Action<ErrorType> error, Int32 width = 0, Int32 height = 0)
        {
            this.parameters.Clear();

            this.call(HttpMethod.GET, GetPlayerPhotoUri(userId, type, width, height), (request) =>
            {
                if (success != null)
                {
                    success(request.Result as Texture2D);
                }
            }, error, ResponseType.Picture);
        }

        public void GetPlayerScore(Action<Score> success, Action<ErrorType> error)
        {
            this.parameters.Clear();

            this.call(HttpMethod.GET, FACEBOOK_GRAPH_URI + FACEBOOK_MY_SCORE, (request) =>
            {
                // Load is an iterator, so it returns a sequence even for a null token, and that
                // sequence is empty.
                IEnumerable<Score> scores = Score.Load(request.Result as JToken, appId);

                if (scores != null)
                {
                    // Count enumerates the lazy sequence and ElementAt enumerates it again, so the
                    // JSON is walked twice.
                    if (scores.Count() > 0)
                    {
                        Score firstScore = scores.ElementAt(0);

                        if (success != null)
                        {
                            success(firstScore);
                        }
                    }
                    else
                    {
                        if (success != null)
                        {
                            // No score for this app: the caller gets default(Score), with zero
                            // Position and Highscore and null PlayerId and Name.
                            success(default(Score));
                        }
                    }
                }
                else if (error != null)
                {
                    error.Invoke(ErrorType.Unknown);
                }
            }, error, ResponseType.JSON);
        }

        public void GetPlayerFriendsScore(Action<IEnumerable<Score>> success, Action<ErrorType> error)
        {
            this.parameters.Clear();
            // Score.Load is lazy, so the JSON is only walked when the caller enumerates the
            // sequence, and again on each enumeration.
            this.call(HttpMethod.GET, FACEBOOK_GRAPH_URI + FACEBOOK_FRIENDS_SCORE, (request) =>
            {
                IEnumerable<Score> scores = Score.Load(request.Result as JToken, appId);

                if (success != null)
                {
                    success(scores);
                }
            }, error, ResponseType.JSON);
        }

        /// <summary>
        /// Expects a body that reads as true or false; any other answer goes to the error callback.
        /// </summary>
        public void UpdateScore(Int32 newScore, Action success, Action<ErrorType> error)
        {
            this.parameters.Clear();
            // The score goes in the form body, because call builds a query string only for GET.
            this.parameters["score"] = newScore;
            this.call(HttpMethod.POST, FACEBOOK_GRAPH_URI + FACEBOOK_MY_SCORE, (request) =>
            {
                // A result that is not a Boolean, such as a JToken from the fallback decoding,
                // counts as false.
                Boolean result = request.Result is Boolean && (Boolean)request.Result;

                if (result && success != null)
                {
                    success();
                }
                else if (error != null)
                {
					error.Invoke(ErrorType.Unknown);
                }
            }, error, ResponseType.Boolean);
        }

        public void GetPlayerAchievements(Action<IEnumerable<Achievement>> success, Action<ErrorType> error)
        {
            this.parameters.Clear();
            this.call(HttpMethod.GET, FACEBOOK_GRAPH_URI + FACEBOOK_MY_ACHIEVEMENTS, (request) =>
            {
                // Like the score methods, the sequence is lazy and is read only when success
                // enumerates it.
                IEnumerable<Achievement> achievements = Achievement.Load(request.Result as JToken, appId);

                if (success != null)
                {
                    success(achievements);
                }
            }, error, ResponseType.JSON);
        }

        public void PublishPlayerAchievement(String achievementUrl, Action success, Action<ErrorType> error)
        {
            this.parameters.Clear();
            // The achievement URL is posted as a form field; Graph answers with an object holding
            // the new id, and a missing or empty id leads to Unknown.
            this.parameters["achievement"] = achievementUrl;
            this.call(HttpMethod.POST, FACEBOOK_GRAPH_URI + FACEBOOK_MY_ACHIEVEMENTS, (request) =>
            {
                Boolean hasError = true;

                if (request.Result is JToken)
                {
                    String achievementIdParam = (request.Result as JToken).Value<String>("id");

                    if (!String.IsNullOrEmpty(achievementIdParam) && success != null)
                    {
                        hasError = false;
                        success();
                    }
                }

                if (hasError && error != null)
                {
					error.Invoke(ErrorType.Unknown);
                }
            }, error, ResponseType.JSON);
        }

        #region Http Request [Coroutine]
        /// <summary>
        /// Adapts a one-argument error callback to the two-argument form below by dropping the
        /// Request.
        /// </summary>
        private void call(HttpMethod method, String url, Action<Request> success, Action<ErrorType> error, ResponseType responseType)
        {
            this.call(method, url, success, (args, errorType) =>
                {
                    if (error != null)
                    {
                        error(errorType);
                    }
                }, responseType);
        }

        private void call(HttpMethod method, String url, Action<Request> success, Action<Request, ErrorType> error, ResponseType responseType)
        {
            #region Set params to facebook
            // WWW sends only GET or POST, so PUT and DELETE go as POST with a method field naming
            // the intended verb.
            if (method == HttpMethod.DELETE)
            {
                this.parameters["method"] = "delete";
            }
            else if (method == HttpMethod.PUT)
            {
                this.parameters["method"] = "put";
            }

            // A token already in the dictionary is kept; because public methods clear it first,
            // this normally adds the constructor's token.
            if (!this.parameters.ContainsKey(ACCESS_TOKEN_KEY))
            {
                this.parameters[ACCESS_TOKEN_KEY] = this.accessToken;
            }

            if (method == HttpMethod.GET)
            {
                // EncodeDictionaryToQuery gets first as true only when the URL has no '?' yet;
                // otherwise this line puts '&' before the encoded pairs.
                Boolean first = !url.Contains("?");
                url += (!first ? "&" : String.Empty) + Util.EncodeDictionaryToQuery(this.parameters, first);
            }
            #endregion

            // getResponseCallback invokes this handler at the end; the WWW stays null until
            // startCoroutine creates it.
            RequestState requestState = new RequestState(null, method, (request) =>
            {
                // A failed download, including an empty body, arrives here and reports Unknown
                // with no decoded result.
                if (request.Canceled || request.Failed)
                {
                    if (error != null)
                    {
                        error(request, ErrorType.Unknown);
                    }
                }
                else
                {
                    Boolean hasLogicError = false;
                    ErrorType errorType = ErrorType.Unknown;

                    if (request.Result is JToken)
                    {
                        JToken resultAsJSON = request.Result as JToken;
                        // A Graph error comes back as a completed download whose object has an
                        // error member, so it is checked before success.
                        JObject errorInfo = resultAsJSON.Value<JObject>("error");
                        hasLogicError = (errorInfo != null);

                        if (hasLogicError)
                        {
                            // The code is read as text and parsed; for example, 190 becomes
                            // TokenExpired and 3501 becomes UserAlreadyEarnedAchievement.
                            Int32 errorNumber = Int32.Parse(errorInfo.Value<String>("code"));
                            errorType = (ErrorType)errorNumber;
                        }
                    }

                    // For any completed response, exactly one of error or success runs.
                    if (hasLogicError && error != null)
                    {
                        error(request, errorType);
                    }

                    if (!hasLogicError && success != null)
                    {
                        success(request);
                    }
                }
            }, null, responseType);

            switch (method)
            {
                case HttpMethod.GET:
                    break;
                case HttpMethod.POST:
                case HttpMethod.PUT:
                case HttpMethod.DELETE:
                    // Encoded after the method and token fields were added above, so both are part
                    // of the posted form.
                    requestState.SendData = Encoding.UTF8.GetBytes(Util.EncodeDictionaryToQuery(this.parameters, false));
                    break;
            }

            // Callbacks run in later frames, after this method returns; stopping that
            // MonoBehaviour's coroutines drops pending requests without any callback.
            script.StartCoroutine(this.startCoroutine(url, requestState));
        }

        private IEnumerator startCoroutine(String url, RequestState requestState)
        {
            WWW webRequest = null;

            if (requestState.HttpMethod == HttpMethod.GET)
            {
                webRequest = new WWW(url);
            }
            else
            {
                // Passing SendData makes WWW issue a POST, which is how POST, PUT and DELETE are
                // all sent.
                webRequest = new WWW(url, requestState.SendData);
            }

            requestState.WebRequest = webRequest;

            IEnumerator requestRoutine = this.startRequest(requestState);

            // Steps startRequest by hand and forwards what it yields, so Unity waits on the WWW
            // between checks.
            while (requestRoutine.MoveNext())
            {
                yield return requestRoutine.Current;
            }

            // startRequest sets HasResponse as its last step, so this loop normally ends at once.
            while (!requestState.HasResponse)
            {
                yield return null;
            }

            this.getResponseCallback(requestState);
        }

        private IEnumerator startRequest(RequestState requestState)
        {
            requestState.HasResponse = false;

            // Elapsed time is summed from Time.time differences between resumptions and compared
            // with RequestState.TimeOut.
            Single elapsedTime = 0.0f;
            Single lastTime = Time.time;

            while (!requestState.WebRequest.isDone)
            {
                if (elapsedTime >= RequestState.TimeOut)
                {
                    break;
                }

                Single currentTime = Time.time;
                elapsedTime += currentTime - lastTime;
                lastTime = currentTime;

                yield return requestState.WebRequest;
            }

            // Set however the loop ended; getResponseCallback then decides success or failure from
            // the WWW itself.
            requestState.HasResponse = true;
        }

        private void getResponseCallback(RequestState requestState)
        {
            WWW request = requestState.WebRequest;
            Object requestResult = null;
            Boolean requestFailed = false;
            Boolean requestCanceled = false;

            // The body counts only if bytes arrived and the download is complete; otherwise both
            // flags are set and the result stays null.
            if (request.bytesDownloaded > 0 && request.isDone && request.progress == 1.0)
            {
                switch (requestState.ResponseType)
                {
                    case ResponseType.JSON:
                        requestResult = Util.DecodeResponseToJson(request.bytes);
                        break;
                    case ResponseType.Picture:
                        requestResult = request.texture;
                        break;
                    default:
                        String result = Util.DecodeResponseToString(request.bytes);

                        // Boolean.TryParse takes "true" or "false" in any case; other text, such as
                        // an error object, is left to the JSON fallback below.
                        Boolean parsed;
                        if (requestState.ResponseType == ResponseType.Boolean && !String.IsNullOrEmpty(result))
                        {
                            requestResult = Boolean.TryParse(result, out parsed) ? (Object)parsed : null;
                        }
                        else
                        {
                            requestResult = result;
                        }
                        break;
                }

                // Each fallback runs only while nothing has decoded yet: a Boolean request that
                // got an error object becomes a JToken here, which call then checks for an error
                // member.
                if (requestResult == null)
                {
                    requestResult = Util.DecodeResponseToJson(request.bytes);
                }

                if (requestResult == null)
                {
                    requestResult = Util.DecodeResponseToString(request.bytes);
                }

                if (requestResult == null)
                {
                    // Raw bytes are the last resort, so handlers still get the body when no
                    // decoder produced a value.
                    requestResult = request.bytes;
                }
            }
            else
            {
                requestFailed = true;
                requestCanceled = true;
            }

            // finally disposes the state and its WWW even when a caller's callback throws.
            try
            {
                this.callRequestHandler(requestState, requestResult, requestFailed, requestCanceled);
            }
            finally
            {
                requestState.Dispose();
            }
        }

        /// <summary>
        /// Wraps the decoded data in a Request tagged with the expected ResponseType and passes it
        /// to the handler set up in call.
        /// </summary>
        private void callRequestHandler(RequestState requestState, Object data, Boolean failed = false, Boolean canceled = false)
        {
            Request request = new Request(data, failed, canceled, requestState.ResponseType);

            if (requestState.Handler != null)
            {
                requestState.Handler.Invoke(request);
            }
        }
        #endregion
    }
}
