/*
 * Wraps the Facebook Unity SDK in a persistent singleton that logs in and out, reads the player's
 * profile, shares links, feed posts and screenshots, and sends app requests. Each public call
 * registers a callback in a static pool keyed by its CallbackType, then starts an SDK call whose
 * private handler looks the entry up again by type. The handler stores results in one of the info
 * objects and fires the callback through CallAction, which removes the pool entry first. Init must
 * run before the other calls, which check IsLoggedIn and fail straight away when no user is logged
 * in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
namespace ElneRo
{
    /// <summary>
    /// One instance lives across scene loads; getters hand out the latest result object for each
    /// kind of call, so read them inside or after the matching callback.
    /// </summary>
    public class FBAPI : MonoBehaviourSingleton<FBAPI>
    {
        public class LoginInfo
        {
            public string userID;
            public string accessToken;
            /// <summary>
            /// Taken from expiration_timestamp in the login response, defaulting to 0 when missing.
            /// </summary>
            public long expiration;
            public string[] grantedPermissions;
            public string[] declinedPermissions;
            public string error;

            public LoginInfo()
            {
                userID = string.Empty;
                accessToken = string.Empty;
                expiration = 0L;
                grantedPermissions = new string[0];
                declinedPermissions = new string[0];
                error = string.Empty;
            }
        }
        public class UserInfo
        {
            public string id;
            public string name;
            public string url;
            public string error;

            public UserInfo()
            {
                id = string.Empty;
                name = string.Empty;
                url = string.Empty;
                error = string.Empty;
            }
        }
        public class ShareInfo
        {
            public string postID;
            public string error;

            public ShareInfo()
            {
                postID = string.Empty;
                error = string.Empty;
            }
        }
        public class AppRequestInfo
        {
            public string requestID;
            public string[] toID;
            public string error;

            public AppRequestInfo()
            {
                requestID = string.Empty;
                toID = new string[0];
                error = string.Empty;
            }
        }

        /// <summary>
        /// isSuccess is false for SDK errors, user cancellation, empty responses and calls made
        /// while logged out; userData is whatever the caller passed when starting the call.
        /// </summary>
        public delegate void OnCallback(bool isSuccess, object userData);
        public delegate void HideUnityDelegate(bool isGameShown);
        /// <summary>
        /// Forwarded from the SDK's hide-Unity notification through OnHideUnity; null is allowed
        /// and simply skips the forward.
        /// </summary>
        public HideUnityDelegate onHideUnity;

        /// <summary>
        /// Each value's int doubles as the key of its pending callback in listenPackPool, so only
        /// one call of each type can be waiting at a time.
        /// </summary>
        public enum CallbackType
        {
            Login,
            Logout,
            Me,
            Share,
            FeedShare,
            AppRequest
        }
        /// <summary>
        /// One pending callback; packID equals the int value of the CallbackType it was registered
        /// for.
        /// </summary>
        private class ListenPack
        {
            public int packID;
            public FBAPI.OnCallback callback;
            public object userData;

            public ListenPack()
            {
            }

            /// <summary>
            /// The pool entry is removed before the callback runs, so the callback may start a new
            /// call of the same type and register a fresh pack without hitting the duplicate check.
            /// </summary>
            public void callAction(bool isSuccess, object userData)
            {
                if (FBAPI.listenPackPool != null)
                {
                    FBAPI.listenPackPool.Remove(this.packID);
                }
                if (this.callback != null)
                {
                    this.callback(isSuccess, userData);
                }
            }

            /// <summary>
            /// Drops the pending entry without notifying anyone.
            /// </summary>
            public void callNoAction()
            {
                if (FBAPI.listenPackPool != null)
                {
                    FBAPI.listenPackPool.Remove(this.packID);
                }
            }
        }

        /// <summary>
        /// Static and created lazily on first registration, so it is shared by every FBAPI instance
        /// and stays null until some call has been made.
        /// </summary>
        private static Dictionary<int, ListenPack> listenPackPool;

        /// <summary>
        /// Each info object starts with empty strings and arrays, so getters return a usable object
        /// even before any call completes.
        /// </summary>
        private LoginInfo m_LoginInfo = new LoginInfo();
        private UserInfo m_UserInfo = new UserInfo();
        private ShareInfo m_ShareInfo = new ShareInfo();
        private AppRequestInfo m_AppRequestInfo = new AppRequestInfo();
        /// <summary>
        /// Reads the token that OnLogin stores under FBAccessToken and that Logout overwrites with
        /// an empty string, so it reflects saved prefs rather than the live SDK session.
        /// </summary>
        public bool HasAccessToken
        {
            get { return Utility.StringCheck(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("FBAccessToken")); }
        }

        public bool IsLoggedIn
        {
            get { return FB.IsLoggedIn; }
        }

        #region Init
        /// <summary>
        /// Safe to call repeatedly: FB.Init runs only while the SDK reports it is not initialized.
        /// </summary>
        public void Init()
        {
            if (!FB.IsInitialized)
            {
                //initial facebook sdk
                FB.Init(OnFBInit, OnHideUnity);
            }
        }

        /// <summary>
        /// Keeps the GameObject across scene changes so pending SDK callbacks still find their
        /// handlers.
        /// </summary>
        protected override void OnAwake()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// 當初始化完成
        /// </summary>
        private void OnFBInit()
        {
            // If the SDK finished without initializing, Init is called again, which starts another
            // FB.Init.
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
            }
            else
            {
                // 如果沒有Auto做重新初始化
                Init();
            }
        }

        /// <summary>
        /// 當遊戲畫面隱藏或顯示時
        /// </summary>
        /// <param name="isGameShown"></param>
        private void OnHideUnity(bool isGameShown)
        {
            if (onHideUnity != null) { onHideUnity(isGameShown); }
        }
        #endregion

        /// <summary>
        /// 登入到Facebook
        /// </summary>
        /// <param name="permission"> 權限列表 </param>
        /// <param name="callback"> 呼叫結果 </param>
        public void Login(List<string> permission, OnCallback callback, object userData = null)
        {
            // The pack must be registered before the SDK call so OnLogin can find it by type; if a
            // Login is already pending, only a log line results and the earlier callback remains
            // the one that fires.
            var pack = createListenPack(callback, FBAPI.CallbackType.Login, userData);
            FB.LogInWithPublishPermissions(permission, OnLogin);
        }

        /// <summary>
        /// 當登入到Facebook呼叫
        /// </summary>
        /// <param name="result"> 登入後回傳的結果 </param>
        private void OnLogin(ILoginResult result)
        {
            // The pack is found by type rather than passed in, so it matches whichever Login
            // callback is currently registered; it is null if none is.
            var pack = GetListenPack(CallbackType.Login);
            var userData = pack != null ? pack.userData : null;

            // Checked in order: error text, then cancellation, then a non-empty raw result; only
            // the third counts as success.
            if (Utility.StringCheck(result.Error))
            {
                // Failure branches only set error on the existing object, so userID, token and
                // permissions from an earlier successful login stay in place.
                m_LoginInfo.error = result.Error;
                Utility.DebugLog(result.Error);
                CallAction(pack, false, userData);
            }
            else if (result.Cancelled)
            {
                m_LoginInfo.error = "User Cancelled";
                Utility.DebugLog(m_LoginInfo.error);
                CallAction(pack, false, userData);
            }
            else if (Utility.StringCheck(result.RawResult))
            {
                Debug.LogError("Success");
                var responseObject = MiniJSON.jsonDecode(result.RawResult) as Hashtable;
                // Success replaces the whole object, which also resets error to empty. Missing
                // keys fall back to empty strings, 0 or empty arrays, and ToStringArray accepts
                // either string arrays or decoded JSON lists for the permission fields.
                m_LoginInfo = new LoginInfo { userID = Utility.LoadString(responseObject["user_id"], string.Empty), accessToken = Utility.LoadString(responseObject["access_token"], string.Empty), expiration = Utility.LoadLong(responseObject["expiration_timestamp"], 0L), grantedPermissions = ToStringArray(responseObject["granted_permissions"]), declinedPermissions = ToStringArray(responseObject["declined_permissions"]) };

                //save access token to player prefs
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("FBAccessToken", m_LoginInfo.accessToken);
                // The token is saved before the callback runs, so HasAccessToken is already true
                // inside it.
                CallAction(pack, true, userData);
            }
            else
            {
                m_LoginInfo.error = "Unknown Error";
                Utility.DebugLog(m_LoginInfo.error);
                CallAction(pack, false, userData);
            }
        }

        /// <summary>
        /// 取得LoginInfo
        /// </summary>
        /// <returns> LoginInfo </returns>
        public LoginInfo GetLoginInfo()
        {
            return m_LoginInfo;
        }

        /// <summary>
        /// 登出
        /// </summary>
        /// <param name="callback"> 呼叫結果 </param>
        public void Logout(OnCallback callback, object userData)
        {
            // Logout finishes synchronously, so the callback fires before this method returns.
            var pack = createListenPack(callback, FBAPI.CallbackType.Logout, userData);
            if (IsLoggedIn)
            {
                FB.LogOut();
                // Both cached login and profile data are reset together with the saved token so
                // the getters no longer expose the previous user.
                m_LoginInfo = new LoginInfo();
                m_UserInfo = new UserInfo();
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("FBAccessToken", string.Empty);
                CallAction(pack, true, userData);
            }
            else
            {
                Utility.DebugLog("User not logged in");
                CallAction(pack, false, userData);
            }
        }

        /// <summary>
        /// 連結Facebook的Me端
        /// </summary>
        /// <param name="size"> 大頭照尺寸(建議使用2^n) </param>
        /// <param name="callback"> 呼叫結果 </param>
        public void Me(int size, OnCallback callback, object userData)
        {
            var pack = createListenPack(callback, FBAPI.CallbackType.Me, userData);
            if (IsLoggedIn)
            {
                // The same size fills both height and width, so a size of 128 requests
                // picture.height(128).width(128); redirect(false) makes the API return JSON
                // describing the picture instead of the image itself.
                Dictionary<string, string> formData = new Dictionary<string, string>() {
            {
                "fields",
                string.Format ("name,id,picture.height({0}).width({0}).redirect(false)",size) //設定fields.height 大頭照的尺寸 redirect在unity中只能為false
            }

        };
                // The result arrives in OnMe, which reads name, id and picture.data.url from the
                // response.
                FB.API("/me", HttpMethod.GET, OnMe, formData);
            }
            else
            {
                Utility.DebugLog("User is not logged in");
                CallAction(pack, false, userData);
            }
        }

        /// <summary>
        /// 當取得Me回來時呼叫
        /// </summary>
        /// <param name="result"> 取得的回應 </param>
        private void OnMe(IResult result)
        {
            // An error leaves the previous m_UserInfo values in place and only sets its error
            // field.
            var pack = GetListenPack(CallbackType.Me);
            var userData = pack != null ? pack.userData : null;
            if (Utility.StringCheck(result.Error))
            {
                Utility.DebugLog("OnMe Error : " + result.Error);
                m_UserInfo.error = result.Error;
                CallAction(pack, false, userData);
            }
            else
            {
                Utility.DebugLog(result.RawResult);
                // Success builds a new UserInfo, clearing any earlier error before the fields are
                // filled.
                var responseObject = MiniJSON.jsonDecode(result.RawResult) as Hashtable;
                m_UserInfo = new UserInfo();
                m_UserInfo.id = Utility.LoadString(responseObject["id"], string.Empty);
                m_UserInfo.name = Utility.LoadString(responseObject["name"], string.Empty);
                // The picture URL is nested two levels deep, under picture then data, matching the
                // redirect(false) request made in Me.
                var pictureObject = responseObject["picture"] as Hashtable;
                var dataObject = pictureObject["data"] as Hashtable;
                m_UserInfo.url = Utility.LoadString(dataObject["url"], string.Empty);
                CallAction(pack, true, userData);
            }
        }

        /// <summary>
        /// 取得UserInfo
        /// </summary>
        /// <returns> UserInfo </returns>
        public UserInfo GetUserInfo()
        {
            return m_UserInfo;
        }

        /// <summary>
        /// No callback pack is registered here; the upload result only goes to OnShareScreenShot,
        /// which logs the raw response.
        /// </summary>
        public void ShareScreenShot(Texture2D screenShot)
        {
            Debug.LogError("into Share");
            if (IsLoggedIn)
            {
                // The texture is encoded to PNG bytes and posted as a multipart form with an image
                // part and a localized message field.
                byte[] pngBytes = screenShot.EncodeToPNG();
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddBinaryData("image", pngBytes, "PNN.png");
                wwwForm.AddField("message", Localization.GetString("805020323"));
                FB.API("me/photos", HttpMethod.POST, OnShareScreenShot, wwwForm);
            }
            else
            {
                var perList = new List<string>();
                perList.Add("publish_actions");
                // When logged out, a login asking for publish_actions starts instead, with the
                // screenshot passed along as userData.
                Login(perList, OnLoginByShareScreenShot, screenShot);
            }
        }
        /// <summary>
        /// Receives the Login callback started by ShareScreenShot; mobj carries the screenshot
        /// texture, and success is only logged.
        /// </summary>
        private void OnLoginByShareScreenShot(bool isSuccess, object mobj)
        {
            if (isSuccess)
            {
                Debug.LogError("OnLoginByShareScreenShot =" + isSuccess);
            }
        }
        private void OnShareScreenShot(IResult result)
        {
            Debug.LogError(result.RawResult);
        }

        /// <summary>
        /// Of the optional arguments, only m_link, callback and userData reach the SDK call below;
        /// the other SDK arguments are sent as empty strings or null.
        /// </summary>
        public void FeedShare(string m_toID = "", Uri m_link = null, string m_linkName = "", string m_mediaSource = "", string m_picture = "",
             OnCallback callback = null, object userData = null)
        {
            var pack = createListenPack(callback, FBAPI.CallbackType.FeedShare, userData);
            var uriLink = m_link;

            // Unlike Share and AppRequest, this runs without an IsLoggedIn check; the outcome is
            // handled by OnFeedShare under the FeedShare pack.
            FB.FeedShare(
                string.Empty,
                uriLink,
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                string.Empty,
                OnFeedShare);
        }

        /// <summary>
        /// Uses the same error, cancel, raw-result order as OnShare and writes to the same
        /// m_ShareInfo, so GetShareInfo reflects whichever share finished last.
        /// </summary>
        private void OnFeedShare(IShareResult result)
        {

            var pack = GetListenPack(CallbackType.FeedShare);
            var userData = pack != null ? pack.userData : null;

            Utility.DebugLog(result.RawResult);
            if (Utility.StringCheck(result.Error))
            {
                m_ShareInfo.error = result.Error;
                Utility.DebugLog(m_ShareInfo.error);
                CallAction(pack, false, userData);
            }
            else if (result.Cancelled)
            {
                m_ShareInfo.error = "User Cancelled";
                Utility.DebugLog(m_ShareInfo.error);
                CallAction(pack, false, userData);
            }
            else if (Utility.StringCheck(result.RawResult))
            {
                // On success only postID is written, taken from postId with an empty-string
                // default; the error field is not touched.
                var responseObject = MiniJSON.jsonDecode(result.RawResult) as Hashtable;
                m_ShareInfo.postID = Utility.LoadString(responseObject["postId"], string.Empty);

                CallAction(pack, true, userData);
            }
            else
            {
                m_ShareInfo.error = "Unknown Error";
                Utility.DebugLog(m_ShareInfo.error);
                CallAction(pack, false, userData);
            }
        }
        /// <summary>
        /// 客戶將自己動態於Feed版發布連結及表述內容
        /// </summary>
        /// <param name="contentURL"> 內容連結URL內容 </param>
        /// <param name="title"> 連結標題 </param>
        /// <param name="description"> 連結描述 </param>
        /// <param name="photoURL"> 預覽圖連結URL </param>
        /// <param name="callback"> 呼叫結果 </param>
        public void Share(string contentURL, string title, string description, string photoURL, OnCallback callback, object userData)
        {
            var pack = createListenPack(callback, FBAPI.CallbackType.Share, userData);
            if (IsLoggedIn)
            {
                // Both strings go to the Uri constructor, so the content and photo URLs must be
                // valid absolute URIs.
                FB.ShareLink(new Uri(contentURL), title, description, new Uri(photoURL), OnShare);
            }
            else
            {
                Utility.DebugLog("User is not logged in");
                CallAction(pack, false, userData);
            }
        }

        /// <summary>
        /// 當發布自己動態於Feed版時呼叫
        /// </summary>
        /// <param name="result"> 取得的回應 </param>
        private void OnShare(IShareResult result)
        {
            var pack = GetListenPack(CallbackType.Share);
            var userData = pack != null ? pack.userData : null;
            Utility.DebugLog(result.RawResult);
            if (Utility.StringCheck(result.Error))
            {
                m_ShareInfo.error = result.Error;
                Utility.DebugLog(m_ShareInfo.error);
                CallAction(pack, false, userData);
            }
            else if (result.Cancelled)
            {
                m_ShareInfo.error = "User Cancelled";
                Utility.DebugLog(m_ShareInfo.error);
                CallAction(pack, false, userData);
            }
            else if (Utility.StringCheck(result.RawResult))
            {
                var responseObject = MiniJSON.jsonDecode(result.RawResult) as Hashtable;
                m_ShareInfo.postID = Utility.LoadString(responseObject["postId"], string.Empty);
                CallAction(pack, true, userData);
            }
            else
            {
                m_ShareInfo.error = "Unknown Error";
                Utility.DebugLog(m_ShareInfo.error);
                CallAction(pack, false, userData);
            }
        }

        /// <summary>
        /// 取得ShareInfo
        /// </summary>
        /// <returns> ShareInfo </returns>
        public ShareInfo GetShareInfo()
        {
            return m_ShareInfo;
        }

        /// <summary>
        /// Parameters pass straight through to FB.AppRequest; the result is parsed in OnAppRequest
        /// into m_AppRequestInfo.
        /// </summary>
        public void AppRequest(string message, OGActionType type, string objectID, List<string> to, string data, string title, OnCallback callback, object userData)
        {
            var pack = createListenPack(callback, FBAPI.CallbackType.AppRequest, userData);
            if (IsLoggedIn)
            {
                FB.AppRequest(message, type, objectID, to, data, title, OnAppRequest);
            }
            else
            {
                Utility.DebugLog("User is not logged in");
                CallAction(pack, false, userData);
            }
        }

        /// <summary>
        /// Same four-way order as the other handlers: error, cancelled, non-empty raw result,
        /// otherwise unknown.
        /// </summary>
        private void OnAppRequest(IAppRequestResult result)
        {
            var pack = GetListenPack(CallbackType.AppRequest);
            var userData = pack != null ? pack.userData : null;
            Utility.DebugLog(result.RawResult);
            if (Utility.StringCheck(result.Error))
            {
                m_AppRequestInfo.error = result.Error;
                Utility.DebugLog(m_AppRequestInfo.error);
                CallAction(pack, false, userData);
            }
            else if (result.Cancelled)
            {
                m_AppRequestInfo.error = "User Cancelled";
                Utility.DebugLog(m_AppRequestInfo.error);
                CallAction(pack, false, userData);
            }
            else if (Utility.StringCheck(result.RawResult))
            {
                var responseObject = MiniJSON.jsonDecode(result.RawResult) as Hashtable;
                // Keys are checked first, so a response without request or to yields an empty ID
                // and an empty recipient array instead of relying on lookups of missing keys.
                m_AppRequestInfo.requestID = responseObject.ContainsKey("request") ? Utility.LoadString(responseObject["request"], string.Empty) : string.Empty;
                m_AppRequestInfo.toID = responseObject.ContainsKey("to") ? ToStringArray(responseObject["to"]) : new string[0];
                CallAction(pack, true, userData);
            }
            else
            {
                m_AppRequestInfo.error = "Unknown Error";
                Utility.DebugLog(m_AppRequestInfo.error);
                CallAction(pack, false, userData);
            }
        }

        public AppRequestInfo GetAppRequestInfo()
        {
            return m_AppRequestInfo;
        }

        private ListenPack createListenPack(OnCallback callback, CallbackType type)
        {
            return createListenPack(callback, type, null);
        }

        /// <summary>
        /// Registration is refused while a pack of the same type is still waiting, which keeps one
        /// pending callback per CallbackType.
        /// </summary>
        private ListenPack createListenPack(OnCallback callback, CallbackType type, object userData)
        {
            var pack = new ListenPack();
            // On a duplicate, only a log line is written and the existing entry remains the one
            // the handler will resolve.
            if (GetListenPack(type) == null)
            {
                pack.packID = (int)type;
                pack.callback = callback;
                pack.userData = userData;
                // Lazy creation here is why every reader of listenPackPool checks it for null.
                if (listenPackPool == null) listenPackPool = new Dictionary<int, ListenPack>();
                listenPackPool.Add(pack.packID, pack);
            }
            else
            {
                Utility.DebugLog("Listen Pack already existed");
            }

            return pack;
        }

        /// <summary>
        /// Returns null when the pool does not exist yet or no callback of this type is waiting, so
        /// handlers still run with null userData.
        /// </summary>
        private ListenPack GetListenPack(CallbackType type)
        {
            var packID = (int)type;
            if (listenPackPool == null || !listenPackPool.ContainsKey(packID)) return null;
            return listenPackPool[packID];
        }

        /// <summary>
        /// Lets handlers finish without a registered pack; nothing is called when pack is null.
        /// </summary>
        private void CallAction(ListenPack pack, bool isSuccess, object userData)
        {
            if (pack != null) pack.callAction(isSuccess, userData);
        }

        /// <summary>
        /// Normalizes a JSON value to a string array: a string[] is returned as is, and anything
        /// that is not an IList, including null, becomes an empty array.
        /// </summary>
        private static string[] ToStringArray(object value)
        {
            var array = value as string[];
            if (array != null) return array;
            var list = value as IList;
            if (list == null) return new string[0];
            array = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                // Elements are converted one by one, so a decoded list of "a", null and 5 becomes
                // "a", "" and "5".
                array[i] = list[i] != null ? list[i].ToString() : string.Empty;
            }
            return array;
        }
    }
}
