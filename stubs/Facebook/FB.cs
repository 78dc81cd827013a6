// Stand-in for the Facebook SDK for Unity, namespace Facebook.Unity: the FB calls and result types that src uses.
// There is no Facebook here: sign-in answers that no account is signed in, unless a test sets one with
// FB.SetTestUser; a signed-in user's "/me" and shares/requests are answered from that user, kept in memory.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Answers every call at once from static fields, with no network. Without a test user from
    /// SetTestUser, sign-in and every request fail. With one, graph calls, shares and app requests
    /// succeed, and each post gets a numbered id.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }

    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    internal sealed class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
    {
        public string Error { get; set; }

        public string RawResult { get; set; }

        public bool Cancelled { get; set; }

        public static Result Fail(string error)
        {
            return new Result { Error = error, RawResult = JsonConvert.SerializeObject(new Dictionary<string, object> { { "error", error } }) };
        }

        public static Result Ok(object body)
        {
            return new Result { RawResult = JsonConvert.SerializeObject(body) };
        }
    }

    public static class FB
    {
        private const string NOT_SIGNED_IN = "No Facebook account is signed in on this device.";

        private static string s_UserId;
        private static string s_UserName;
        private static string s_AccessToken;
        private static bool s_LoggedIn;
        private static int s_Posts;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return s_LoggedIn; }
        }

        /// <summary>For tests: the Facebook account that sign-in gives (null: none, the default).</summary>
        public static void SetTestUser(string userId, string userName, string accessToken)
        {
            s_UserId = userId;
            s_UserName = userName;
            s_AccessToken = accessToken;
            s_LoggedIn = false;
        }

        /// <summary>
        /// onInitComplete runs at once, and onHideUnity and authResponse are ignored; the Facebook
        /// SDK does not call onHideUnity here, although it normally calls it when Unity is hidden
        /// or shown.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// Empty in this stub; the Facebook SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        /// <summary>
        /// The permissions are ignored and no login dialog opens, unlike the Facebook SDK, which
        /// asks for them.
        /// </summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Result result;
            if (s_AccessToken == null)
            {
                result = Result.Fail(NOT_SIGNED_IN);
            }
            else
            {
                s_LoggedIn = true;
                long expiration = DateTimeOffset.UtcNow.AddDays(60).ToUnixTimeSeconds();
                result = Result.Ok(new Dictionary<string, object> { { "user_id", s_UserId }, { "access_token", s_AccessToken }, { "expiration_timestamp", expiration } });
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            s_LoggedIn = false;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result;
            if (!s_LoggedIn)
            {
                result = Result.Fail(NOT_SIGNED_IN);
            }
            else if (method == HttpMethod.GET && (query == "/me" || query == "me"))
            {
                Dictionary<string, object> picture = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", string.Empty } } } };
                result = Result.Ok(new Dictionary<string, object> { { "id", s_UserId }, { "name", s_UserName ?? string.Empty }, { "picture", picture } });
            }
            else if (method == HttpMethod.POST)
            {
                result = Result.Ok(new Dictionary<string, object> { { "id", NextPostId() } });
            }
            else
            {
                result = Result.Fail("Unknown graph path: " + query);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// The form data is dropped here, while the SDK sends it with the request.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            API(query, method, callback, (IDictionary<string, string>)null);
        }

        /// <summary>
        /// No share dialog opens and the link, title and picture are ignored; only the callback
        /// gets a post id.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Share(callback);
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Share(callback);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Result result = s_LoggedIn ? Result.Ok(new Dictionary<string, object> { { "request", NextPostId() }, { "to", to == null ? new List<string>() : new List<string>(to) } }) : Result.Fail(NOT_SIGNED_IN);
            if (callback != null)
            {
                callback(result);
            }
        }

        private static void Share(FacebookDelegate<IShareResult> callback)
        {
            Result result = s_LoggedIn ? Result.Ok(new Dictionary<string, object> { { "postId", NextPostId() } }) : Result.Fail(NOT_SIGNED_IN);
            if (callback != null)
            {
                callback(result);
            }
        }

        private static string NextPostId()
        {
            s_Posts++;
            return s_UserId + "_" + s_Posts;
        }
    }
}
