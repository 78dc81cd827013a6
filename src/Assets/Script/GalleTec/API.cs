using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ElneRo
{
    public class API : MonoBehaviourSingleton<API>
    {
        public enum CallbackType
        {
            Auth,
            Purchase,
            AccountSwitch,
            Transfer,
            IAPInitialization,
            WebLogin,
            StarRating,
            RegisterCallback,
            ProductInfo,
            VIPDialog,
            ToollistVIPCallback,
            InformalLogin,
        }

        public delegate void OnCallback(bool isSuccess, object userData);
        public delegate void OnApiCallback(string userData);

        public static bool IsIAPInitialized = false;
        private static Dictionary<int, ListenPack> listenPackPool;

        private UserInfo mUserInfo = new UserInfo();
        private WebLoginInfo mWebLoginInfo = new WebLoginInfo();
        private NewStarRatingInfo mNewStarRatingInfo = new NewStarRatingInfo();
        private StarRatingInfo mStarRatingInfo = new StarRatingInfo();
        private SwitchAndBindInfo mSwitchAndBindInfo = new SwitchAndBindInfo();
        private PurchaseInfo mPurchaseInfo = new PurchaseInfo();
        private ProductInfo mProductInfo = new ProductInfo();

        public static float WWW_TIME_OUT = 10f;

        public static void Init(bool isDebug)
        {
            Utility.IsDebug = isDebug;
        }

        protected override void OnAwake()
        {
            DontDestroyOnLoad(gameObject);
        }

        #region iOS Switching

        /// <summary>
        /// 依照 iOS 帳號切換章節說明，新增監聽事件通知。
        /// 此事件在 iOS 進行帳號切換後才會觸發。
        /// </summary>
        /// <param name="callBack">Call back.</param>
        /// <param name="userData">User data.</param>
        public void RegisteriOSSwitchCallback(OnCallback callBack, object userData = null)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    createListenPack(callBack, CallbackType.RegisterCallback, userData);
                    #if UNITY_IOS
						GalleTecCaller.registerAccountSwitchedListener(gameObject.name, "OniOSSwitchCallback");
                    #endif
                    break;

                default:
                    Utility.DebugLog("RegisteriOSwitchCallBack only works on iOS mobile devices");
                    break;
            }
        }

        /// <summary>
        /// 移除 iOS 帳號切換監聽事件。
        /// </summary>
        public void UnRegisteriOSSwitchCallback()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
						GalleTecCaller.unRegisterAccountSwitchedListener();
                    #endif
                    break;

                default:
                    Utility.DebugLog("RegisteriOSwitchCallBack only works on iOS mobile devices");
                    break;
            }
        }

        /// <summary>
        /// Callback when Account Switched on iOS
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OniOSSwitchCallback(string arg)
        {
            Utility.DebugLog(arg);
            Hashtable amTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(amTable["code"]);

            ListenPack listener = GetListenPack(CallbackType.RegisterCallback);
            object userData = (listener != null) ? listener.userData : null;
            if (status == 1)
            {
                Utility.DebugLog("Account Switched");
                CallAction(listener, true, userData);
            }
            else
            {
                Utility.DebugLog("Should Never Happen");
                CallAction(listener, false, userData);
            }
        }

        #endregion

        #region GalletecAuth

        /// <summary>
        /// Gets the locale.
        /// </summary>
        /// <returns>The locale.</returns>
        public string GetLocale()
        {
            string locale = "zh-TW";
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass cls = new AndroidJavaClass("java.util.Locale"))
					{
						if (cls != null)
						{
							using (AndroidJavaObject locObj = cls.CallStatic<AndroidJavaObject>("getDefault"))
							{
								if (locObj != null)
								{
									locale = locObj.Call<string>("getLanguage").ToLower() + "-" + locObj.Call<string>("getCountry").ToUpper();
									Utility.DebugLog("Android lang: " + locale);
								}
								else
								{
									Utility.DebugLog("locale null");
								}
							}
						}
						else
						{
							Utility.DebugLog("cls null");
						}
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					locale = GalleTecCaller.getDeviceLanguage();
                    #endif
                    break;

                default:
                    Utility.DebugLog("GetLocale only works on mobile devices");
                    locale = "zh-TW";
                    break;
            }
            return locale;
        }

        /// <summary>
        /// GalleTec Auth
        /// </summary>
        /// <param name="language">Language</param>
        /// <param name="callBack">Call back.</param>
        /// <param name="userData">User data.</param>
        public void GalleTecAuth(string language, OnCallback callBack, object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.Auth, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_Auth", gameObject.name, "OnGalleTecAuth", language);
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.GalleTecAuth(gameObject.name, "OnGalleTecAuth", language);
                    #endif
                    break;

                default:
                    Utility.DebugLog("GalletecAuth only works on mobile devices");
                    CallAction(pack, false, userData);
                    break;
            }
        }

        /// <summary>
        /// Callback of GalleTec Auth
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OnGalleTecAuth(string arg)
        {
            Hashtable amTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(amTable["code"]);

            ListenPack listener = GetListenPack(CallbackType.Auth);
            object userData = (listener != null) ? listener.userData : null;
            if (status == 1)
            {
                mUserInfo.uid = Utility.LoadString(amTable["uid"]);
                mUserInfo.name = Utility.LoadString(amTable["name"]);
                mUserInfo.avatarURL = Utility.LoadString(amTable["photo"]);
                mUserInfo.token = Utility.LoadString(amTable["token"]);
                mUserInfo.isBinding = Utility.LoadBool(amTable["binding"]);
                Utility.DebugLog("Galletec Auth Success");
                CallAction(listener, true, userData);
            }
            else
            {
                mUserInfo.error = status;
                Utility.DebugLog("Galletec Auth Failed");
                CallAction(listener, false, userData);
            }
        }

        /// <summary>
        /// Gets the user info.
        /// </summary>
        /// <returns>The user info.</returns>
        public UserInfo GetUserInfo()
        {
            return mUserInfo;
        }

        /// <summary>
        /// Refreshs the token.
        /// </summary>
        public void RefreshToken()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_RefreshToken");
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.RefreshToken();
                    #endif
                    break;

                default:
                    Utility.DebugLog("RegisterGCM only works on mobile devices");
                    break;
            }
        }

        /// <summary>
        /// Web Login
        /// </summary>
        /// <param name="callBack">Call back.</param>
        /// <param name="userData">User data.</param>
        public void WebLogin(OnCallback callBack, object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.WebLogin, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_WebLogin",gameObject.name,"OnWebLogin");

					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.WebLogin(gameObject.name , "OnWebLogin");
                    #endif
                    break;

                default:
                    Utility.DebugLog("WebLogin only works on iOS mobile devices");
                    CallAction(pack, false, userData);
                    break;
            }
        }

        /// <summary>
        /// Callback of Web Login
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OnWebLogin(string arg)
        {
            Hashtable amTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(amTable["code"]);

            ListenPack listener = GetListenPack(CallbackType.WebLogin);
            object userData = (listener != null) ? listener.userData : null;
            if (status == 1)
            {
                mWebLoginInfo = new WebLoginInfo();
                mWebLoginInfo.account = Utility.LoadString(amTable["account"]); ;
                mWebLoginInfo.password = Utility.LoadString(amTable["password"]);

                CallAction(listener, true, userData);
            }
            else if (status == -11)
            {
                mWebLoginInfo = new WebLoginInfo();
                mWebLoginInfo.error = "guest_account";
                CallAction(listener, false, userData);
            }
            else
            {
                mWebLoginInfo = new WebLoginInfo();
                mWebLoginInfo.error = Utility.LoadString(amTable["info"]);
                CallAction(listener, false, userData);
            }
        }

        /// <summary>
        /// Gets the account and password info.
        /// </summary>
        /// <returns>The account password info.</returns>
        public WebLoginInfo GetWebLoginInfo()
        {
            return mWebLoginInfo;
        }

        #endregion

        #region StarRatingNew

        /// <summary>
        /// StarRating
        /// </summary>
        /// <param name="screenOrientation">ScreenOrientation</param>
        /// <param name="serverID">ServerID</param>
        /// <param name="roleID">RoleID</param>
        /// <param name="callBack">Call back.</param>
        /// <param name="userData">User data.</param>
        public void NewStarRating(int screenOrientation, string serverID, string roleID, OnCallback callBack, object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.StarRating, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                        jo.Call("nsNewClient_NewStarRating", gameObject.name, "OnNewStarRating" ,screenOrientation, serverID, roleID);
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.NewStarRating(gameObject.name, "OnNewStarRating", screenOrientation, serverID, roleID);
                    #endif
                    break;

                default:
                    Utility.DebugLog("StarRating only works on mobile devices");
                    CallAction(pack, false, userData);
                    break;
            }
        }

        /// <summary>
        /// Gets the star rating info.
        /// </summary>
        /// <returns>The star rating info.</returns>
        public NewStarRatingInfo GetNewStarRatingInfo()
        {
            return mNewStarRatingInfo;
        }

        /// <summary>
        /// Callback of Star Rating
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OnNewStarRating(string arg)
        {
            Utility.DebugLog(arg);
            Hashtable amTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(amTable["code"]);

            ListenPack listener = GetListenPack(CallbackType.StarRating);
            object userData = (listener != null) ? listener.userData : null;
            if( status != -999)
            {
                mNewStarRatingInfo = new NewStarRatingInfo();
                mNewStarRatingInfo.status = status;
                mNewStarRatingInfo.selection = Utility.LoadInt(amTable["selection"]);
                mNewStarRatingInfo.message = Utility.LoadString(amTable["message"]);
                CallAction(listener, true, userData);
            }
            else{
                CallAction(listener, false, userData);
            }
        }
        #endregion
        #region StarRating

        /// <summary>
        /// StarRating
        /// </summary>
        /// <param name="screenOrientation">ScreenOrientation</param>
        /// <param name="serverID">ServerID</param>
        /// <param name="roleID">RoleID</param>
        /// <param name="dataTable">dataTable</param>
        /// <param name="callBack">Call back.</param>
        /// <param name="userData">User data.</param>
        public void StarRating(int screenOrientation, string serverID,string roleID,Dictionary<string, string> dataTable, OnCallback callBack, object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.StarRating, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                        AndroidJavaObject table = dicToMap(dataTable);
                        jo.Call("nsNewClient_StarRating", gameObject.name, "OnStarRating" ,screenOrientation, serverID,roleID, table);
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.StarRating(gameObject.name, "OnStarRating" ,screenOrientation, serverID, roleID);
                    #endif
                    break;

                default:
                    Utility.DebugLog("StarRating only works on mobile devices");
                    CallAction(pack, false, userData);
                    break;
            }
        }

        public AndroidJavaObject dicToMap(Dictionary<string, string> dictionary)
        {
            if(dictionary == null){
                return null;
            }
            AndroidJavaObject hashMap = new AndroidJavaObject("java.util.HashMap");
            foreach(var kvp in dictionary){
                hashMap.Call<string>("put", kvp.Key, kvp.Value); 
            }
            return hashMap;
        }

        /// <summary>
        /// Callback of Star Rating
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OnStarRating(string arg)
        {
            Utility.DebugLog(arg);
            Hashtable amTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(amTable["code"]);

            ListenPack listener = GetListenPack(CallbackType.StarRating);
            object userData = (listener != null) ? listener.userData : null;
            if (status == 1)
            {
                mStarRatingInfo = new StarRatingInfo();
                mStarRatingInfo.status = Utility.LoadInt(amTable["info"]);
                CallAction(listener, true, userData);
            }
            else
            {
                mStarRatingInfo = new StarRatingInfo();
                mStarRatingInfo.status =  Utility.LoadInt(amTable["info"]);
                mStarRatingInfo.error = mStarRatingInfo.status == 0 ? "Cancelled" : "Unknown Error";
                CallAction(listener, false, userData);
            }
        }

        /// <summary>
        /// Gets the star rating info.
        /// </summary>
        /// <returns>The star rating info.</returns>
        public StarRatingInfo GetStarRatingInfo()
        {
            return mStarRatingInfo;
        }

        #endregion

        #region AccountSwitch

        /// <summary>
        /// Accounts the switch and bind.
        /// </summary>
        /// <param name="callBack">Call back.</param>
        /// <param name="userData">User data.</param>
        public void AccountSwitchAndBind(OnCallback callBack, object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.AccountSwitch, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_switchAndBindAcc", gameObject.name, "OnAccountSwitchAndBind");
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.AccountSwitchAndBind(gameObject.name, "OnAccountSwitchAndBind");
                    #endif
                    break;

                default:
                    Utility.DebugLog("AccountSwitchAndBind only works on mobile devices");
                    CallAction(pack, false, userData);
                    break;
            }
        }

        /// <summary>
        /// Callback of Account Switch And Bind
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OnAccountSwitchAndBind(string arg)
        {
            Utility.DebugLog(arg);
            Hashtable amTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(amTable["code"]);

            ListenPack listener = GetListenPack(CallbackType.AccountSwitch);
            object userData = (listener != null) ? listener.userData : null;
            if (status == 1)
            {
                mSwitchAndBindInfo = new SwitchAndBindInfo();
                mSwitchAndBindInfo.type = Utility.LoadString(amTable["type"]);
                CallAction(listener, true, userData);
            }
            else
            {
                mSwitchAndBindInfo = new SwitchAndBindInfo();
                mSwitchAndBindInfo.isCancelled = (status == 0);
                mSwitchAndBindInfo.error = Utility.LoadString(amTable["info"]);
                CallAction(listener, false, userData);
            }
        }

        /// <summary>
        /// Gets the switch and bind info.
        /// </summary>
        /// <returns>The switch and bind info.</returns>
        public SwitchAndBindInfo GetSwitchAndBindInfo()
        {
            return mSwitchAndBindInfo;
        }

        /// <summary>
        /// Restarts the app after switching account.
        /// </summary>
        public void RestartApp()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_RestartSelfApp");
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.RestartSelfApp();
                    #endif
                    break;

                default:
                    Utility.DebugLog("RestartApp only works on mobile devices");
                    break;
            }
        }

        #endregion

        #region Register GCM (Google Cloud Messaging)

        /// <summary>
        /// Registers the GCM.
        /// </summary>
        public void RegisterGCM()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_RegisterGCM");
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.RegisterGCM();
                    #endif
                    break;

                default:
                    Utility.DebugLog("RegisterGCM only works on mobile devices");
                    break;
            }
        }

        /// <summary>
        /// Unregisters the GCM.
        /// </summary>
        public void UnregisterGCM()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_UnregisterGCM");
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    break;

                default:
                    Utility.DebugLog("RegisterGCM only works on mobile devices");
                    break;
            }
        }

        #endregion

        #region Log

        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="eventType">Event type.</param>
        /// <param name="args">Arguments.</param>
        public static void EventLog(string eventType, params string[] args)
        {
            args = (args != null) ? args : new string[] { string.Empty };
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_GalleTecEventLog", eventType, args);
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.GalleTecEventLog(eventType, args);
                    #endif
                    break;
            }
        }

        #endregion

        #region Achievement

        /// <summary>
        /// Achievements the unlock.
        /// </summary>
        /// <param name="achievementID">Achievement identifier.</param>
        /// <param name="score">Score.</param>
        public void AchievementUnlock(string achievementID, int score = -1)
        {
            if (achievementID == string.Empty)
            {
                return;
            }

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
                        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_AchievementUnlock", achievementID, score);
					}
                    #endif
                    break;

                default:
                    Utility.DebugLog("AchievementUnlock only works on Android");
                    break;
            }
        }

        #endregion

        #region Notification

        /// <summary>
        /// Registers the local notification.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <param name="delaySecond">Delay second.</param>
        public void RegisterLocalNotification(string title, string message, int delaySecond)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_AddLocalNotification", title, message, delaySecond);
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.AddLocalNotification(title, message, delaySecond);
                    #endif
                    break;
            }
        }

        /// <summary>
        /// Clears the local notification.
        /// </summary>
        public void ClearLocalNotification()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_ClearNotificationInfo");
                        Utility.DebugLog("Notification Cleared");
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.ClearLocalNotification();
					Utility.DebugLog("Notification Cleared");
                    #endif
                    break;
            }
        }

        #endregion

        #region Language

        /// <summary>
        /// Sets the SDK language.
        /// </summary>
        /// <param name="language">Language.</param>
        public void SetSDKLanguage(int language)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_SetLanguage", language);
                        Utility.DebugLog("Language Set");
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.SetLanguage(language);
					Utility.DebugLog("Language Set");
                    #endif
                    break;
            }
        }

        #endregion

        #region Support

        /// <summary>
        /// Supports the player.
        /// </summary>
        /// <param name="serverID">Server identifier.</param>
        /// <param name="playerID">Player identifier.</param>
        public void Support(string serverID, string playerID)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_StartSupportCenter", serverID, playerID);
                        Utility.DebugLog("Support Opened");
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.StartSupport(serverID, playerID);
					Utility.DebugLog("Support Opened");
                    #endif
                    break;
            }
        }

        #endregion

        #region IAP Purchasing

        public void iOSIAPInit(string[] productIDs, OnCallback callBack , object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.IAPInitialization, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
#if UNITY_IOS
						GalleTecCaller.inAppPurchasingInit(gameObject.name, "OniOSIAPInit", productIDs);
#endif
                    break;
                default:
                    CallAction(pack, false, userData);
                    Utility.DebugLog("Not on iOS");
                    break;
            }

        }

        private void OniOSIAPInit(string arg)
        {
            Utility.DebugLog(arg);

            ListenPack listen = GetListenPack(CallbackType.IAPInitialization);
            object userData = (listen != null) ? listen.userData : null;
            Hashtable purchaseTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(purchaseTable["code"]);
            if (status == 1)
            {
                IsIAPInitialized = true;
                CallAction(listen, true, userData);
            }
            else
            {
                CallAction(listen, false, userData);
            }
        }

        /// <summary>
        /// Purchase an item.
        /// </summary>
        /// <param name="productID">Product identifier.</param>
        /// <param name="orderID">Order identifier.</param>
        /// <param name="serverID">Server identifier.</param>
        /// <param name="playerID">Player identifier.</param>
        /// <param name="publicKey">Public key.</param>
        /// <param name="callBack">Call back.</param>
        /// <param name="userData">User data.</param>
        public void Purchase(string productID, string orderID, string serverID, string playerID, string publicKey, OnCallback callBack, object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.Purchase, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_BuyProduct", gameObject.name, "OnPurchase", productID, orderID, serverID, playerID, publicKey);
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
					GalleTecCaller.Purchase(gameObject.name, "OnPurchase", productID, orderID, serverID, playerID);
                    #endif
                    break;

                default:
                    CallAction(pack, false, userData);
                    break;
            }
        }

        /// <summary>
        /// Callback of Purchase
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OnPurchase(string arg)
        {
            Utility.DebugLog(arg);

            ListenPack listen = GetListenPack(CallbackType.Purchase);
            object userData = (listen != null) ? listen.userData : null;

            Hashtable purchaseTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(purchaseTable["code"]);

            mPurchaseInfo = new PurchaseInfo();
            if (status == 1)
            {
                mPurchaseInfo.tradeID = Utility.LoadString(purchaseTable["tradeid"]);
                mPurchaseInfo.orderID = Utility.LoadString(purchaseTable["orderid"]);
                Utility.DebugLog("Purchase Success");
                CallAction(listen, true, userData);
            }
            else
            {
                mPurchaseInfo.error = status;
                CallAction(listen, false, userData);
                Utility.DebugLog("Purchase Failed");
                Utility.DebugLog("Error : " + mPurchaseInfo.error);
            }
        }

        /// <summary>
        /// Gets the purchase info.
        /// </summary>
        /// <returns>The purchase info.</returns>
        public PurchaseInfo GetPurchaseInfo()
        {
            return mPurchaseInfo;
        }

        /// <summary>
        /// Queries the product info.
        /// </summary>
        /// <param name="productIDs">Product identifier.</param>
        /// <param name="publicKey">Public key.</param>
        /// <param name="callBack">Call back.</param>
        /// <param name="userData">User data.</param>
        public void QueryProductInfo(string[] productIDs, string publicKey, OnCallback callBack, object userData)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.ProductInfo, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_GetProductInfo", gameObject.name, "OnQueryProductInfo", productIDs, publicKey);
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
						GalleTecCaller.getIAPProductInfo(gameObject.name, "OnQueryProductInfo", productIDs);
                    #endif
                    break;

                default:
                    CallAction(pack, false, userData);
                    break;
            }
        }

        /// <summary>
        /// Gets the product info.
        /// </summary>
        /// <returns>The product info.</returns>
        public ProductInfo GetProductInfo()
        {
            return mProductInfo;
        }

        /// <summary>
        /// Callback of Query Product Info
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OnQueryProductInfo(string arg)
        {
            Utility.DebugLog(arg);

            ListenPack listen = GetListenPack(CallbackType.ProductInfo);
            object userData = (listen != null) ? listen.userData : null;

            Hashtable purchaseTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(purchaseTable["code"]);

            mProductInfo = new ProductInfo();
            if (status == 1)
            {
                ArrayList purchaseInfo = (ArrayList)MiniJSON.jsonDecode(Utility.LoadString(purchaseTable["info"]));
                mProductInfo.products = new Product[purchaseInfo.Count];
                for (int i = 0; i < purchaseInfo.Count; ++i)
                {
                    Hashtable product = (Hashtable)purchaseInfo[i];
                    mProductInfo.products[i] = new Product();
                    mProductInfo.products[i].id = Utility.LoadString(product["id"]);
                    mProductInfo.products[i].currencyCode = Utility.LoadString(product["currencyCode"]);
                    mProductInfo.products[i].currencySymbol = Utility.LoadString(product["currencySymbol"]);
                    mProductInfo.products[i].price = Utility.LoadString(product["price"]);
                }
                CallAction(listen, true, userData);
            }
            else
            {
                CallAction(listen, false, userData);
            }
        }

        public void TransferAccount(string playerID, string level, OnCallback callBack, object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.Transfer, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("nsNewClient_TransferAccount", gameObject.name, "OnTransferAccount", playerID, level);
					}
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
						GalleTecCaller.transferAccount(gameObject.name, "OnTransferAccount", playerID, level);
                    #endif
                    break;

                default:
                    CallAction(pack, false, userData);
                    break;
            }
        }

        #endregion

        #region ToolList

        public void ShowToolList()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                        jo.Call("nsNewClient_ShowToolList");
                    }
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
                    GalleTecCaller.showToolList();
                    #endif
                    break;

                default:
                    Utility.DebugLog("ShowToolList only works on android/iOS mobile devices");
				    break;
            }
        }

        public void CopyTextToClipboard(string text)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                        jo.Call("nsNewClient_CopyTextToClipboard" , text);
                    }
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
                    GalleTecCaller.copyTextToClipboard(text);
                    #endif
                    break;

                default:
				    break;
            }
        }

        private void OnTransferAccount(string arg)
        {
            Utility.DebugLog(arg);

            ListenPack listen = GetListenPack(CallbackType.Transfer);
            object userData = (listen != null) ? listen.userData : null;

            Hashtable purchaseTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(purchaseTable["code"]);
            if (status == 1)
            {
                Utility.DebugLog("Transfer Success");
                CallAction(listen, true, userData);
            }
            else
            {
                CallAction(listen, false, userData);
                Utility.DebugLog("Transfer Failed");
                Utility.DebugLog("Error : " + Utility.LoadString(purchaseTable["info"]));
            }
        }

        public void OpenStore()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
                    Application.OpenURL("market://details?id=" + CONST.GAME_BID);
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    break;

                default:
                    break;
            }
        }

        public void OpenStore(string url)
        {
            Application.OpenURL(url);
        }

        public void SetToolListInfo(string playerID, string serverID)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                        jo.Call("nsNewClient_SetToolListInfo"  , playerID , serverID);
                        Utility.DebugLog("ToolList Info Set");
                    }
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
                    GalleTecCaller.setToolListInfo(playerID, serverID);
                    Utility.DebugLog("ToolListInfo Set");
                    #endif
                    break;
            }
        }
        public void ToollistVIPCallback(OnCallback callBack, object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.ToollistVIPCallback, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                        jo.Call("nsNewClient_ToollistVIPCallback", gameObject.name, "OnToollistVIPCallback");
                    }
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
                    GalleTecCaller.toollistVIPCallback(gameObject.name, "OnToollistVIPCallback");
                    #endif
                    break;
					
				default:
                    Utility.DebugLog("ToollistVIPCallback Only works on Mobile devices");
                    CallAction(pack, false, userData);
                    break;
            }
        }

        /// <summary>
        /// Callback of ToollistVIP
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OnToollistVIPCallback(string arg)
        {
            Utility.DebugLog(arg);

            ListenPack listen = GetListenPack(CallbackType.ToollistVIPCallback);
            object userData = (listen != null) ? listen.userData : null;
			
            Hashtable purchaseTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(purchaseTable["code"]);
            if (status == 1)
            {
                Utility.DebugLog("ToollistVIP Success");
                CallAction(listen, true, userData);
            }
            else
            {
                CallAction(listen, false, userData);
                Utility.DebugLog("ToollistVIP Failed");
                Utility.DebugLog("Error : " + Utility.LoadString(purchaseTable["info"]));
            }
        }

        #endregion

        #region VIPDialog

        public void VIPDialog(int screenOrientation, OnCallback callBack, object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.VIPDialog, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                        jo.Call("nsNewClient_VIPDialog", gameObject.name, "OnVIPDialog", screenOrientation);
                        Utility.DebugLog("nsNewClient_VIPDialog Opened");
                    }
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
                    GalleTecCaller.showVIPDialog(gameObject.name, "OnVIPDialog",screenOrientation);
                    Utility.DebugLog("nsNewClient_VIPDialog Opened");
					#endif
                    break;

                default:
                    Utility.DebugLog("VIPDialog Only works on Mobile devices");
                    CallAction(pack, false, userData);
                    break;
            }
        }

        /// <summary>
        /// Callback of VIPDialog
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OnVIPDialog(string arg)
        {
            Utility.DebugLog(arg);

            ListenPack listen = GetListenPack(CallbackType.VIPDialog);
            object userData = (listen != null) ? listen.userData : null;
			
            Hashtable purchaseTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(purchaseTable["code"]);
            if (status == 1)
            {
                Utility.DebugLog("VIP Success");
                CallAction(listen, true, userData);
            }
            else
            {
                CallAction(listen, false, userData);
                Utility.DebugLog("VIP Failed");
                Utility.DebugLog("Error : " + Utility.LoadString(purchaseTable["info"]));
            }
        }

        #endregion

        #region AFUninstall

        public void AFUninstall(string token)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                        jo.Call("nsNewClient_AFUninstall", token);
                        Utility.DebugLog("AFUninstall Set");
                    }
                    #endif
                    break;

                case RuntimePlatform.IPhonePlayer:
                    break;
            }
        }

        #endregion

        #region InformalLogin

        public void InformalLogin(OnCallback callBack, object userData = null)
        {
            ListenPack pack = createListenPack(callBack, CallbackType.InformalLogin, userData);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    #if UNITY_ANDROID
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                        jo.Call("nsNewClient_setInformalLoginListener"  , gameObject.name, "OnInformalLogin");
                        Utility.DebugLog("InformalLogin Set");
                    }
                    #endif
                    break;

				case RuntimePlatform.IPhonePlayer:
                    #if UNITY_IOS
                    GalleTecCaller.informalLogin(gameObject.name, "OnInformalLogin");
					#endif
                    break;

                default:
                    Utility.DebugLog("InformalLogin only works on mobile devices");
				    CallAction(pack, false, userData);
                    break;
            }
        }

        /// <summary>
        /// Callback of InformalLogin
        /// </summary>
        /// <param name="arg">Argument.</param>
        private void OnInformalLogin(string arg)
        {
            Utility.DebugLog(arg);
            Hashtable amTable = (Hashtable)MiniJSON.jsonDecode(arg);
            int status = Utility.LoadInt(amTable["code"]);

            ListenPack listener = GetListenPack(CallbackType.InformalLogin);
            object userData = (listener != null) ? listener.userData : null;
            if (status == 1)
            {
				CallAction(listener, true, userData);                
            }
            else
            {
				CallAction(listener, false, userData);
            }
        }
        #endregion

        #region WebAPIPost

        public void PostAPI(string apiUrl, Dictionary<string, string> apiForm, OnApiCallback callBack)
        {
            StartCoroutine(DoPostAPI(apiUrl, apiForm, callBack));
        }

        private IEnumerator DoPostAPI(string apiUrl, Dictionary<string, string> apiForm, OnApiCallback callBack)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> item in apiForm)
            {
                form.AddField(item.Key , item.Value);
            }
            WWW w = new WWW(apiUrl, form);

            float duration = 0f;
            float progress = w.progress;
            while (!w.isDone && (WWW_TIME_OUT <= 0f || duration < WWW_TIME_OUT) && string.IsNullOrEmpty(w.error))
            {
                duration += Time.deltaTime;
                if (progress != w.progress)
                {
                    duration = 0f;
                    progress = w.progress;
                }
                yield return 0;
            }

            string jsonInfo = string.Empty;
            int code = 0;
            if (WWW_TIME_OUT > 0f && duration >= WWW_TIME_OUT)
            {
                code = -99;
                jsonInfo = "Time Out~";

            }
            else if (string.IsNullOrEmpty(w.error))
            {
                code = Utility.GetResponseCode(w);

                if (w.isDone && code == 200)
                {
                    code = 1;
                    jsonInfo = w.text;
                }
                else
                {
                    code = -99;
                    jsonInfo = "Error";
                }

            }

            Hashtable jsonTable = new Hashtable();
            jsonTable.Add("code", code);
            jsonTable.Add("info", jsonInfo);

            string tempJson = MiniJSON.jsonEncode(jsonTable);
            Utility.DebugLog(tempJson);
            callBack(tempJson);
        }
        #endregion

        #region WebAPIGet

        public void GetAPI(string apiUrl, OnApiCallback callBack)
        {
            StartCoroutine(DoGetAPI(apiUrl, callBack));
        }

        private IEnumerator DoGetAPI(string apiUrl, OnApiCallback callBack)
        {
            WWW w = new WWW(apiUrl);

            float duration = 0f;
            float progress = w.progress;
            while (!w.isDone && (WWW_TIME_OUT <= 0f || duration < WWW_TIME_OUT) && string.IsNullOrEmpty(w.error))
            {
                duration += Time.deltaTime;
                if (progress != w.progress)
                {
                    duration = 0f;
                    progress = w.progress;
                }
                yield return 0;
            }

            string jsonInfo = string.Empty;
            int code = 0;
            if (WWW_TIME_OUT > 0f && duration >= WWW_TIME_OUT)
            {
                code = -99;
                jsonInfo = "Time Out~";

            }
            else if (string.IsNullOrEmpty(w.error))
            {
                if (w.isDone)
                {
                    code = 1;
                    jsonInfo = w.text;
                }
                else
                {
                    code = -99;
                    jsonInfo = "Error";
                }
            }

            Hashtable jsonTable = new Hashtable();
            jsonTable.Add("code", code);
            jsonTable.Add("info", jsonInfo);

            string tempJson = MiniJSON.jsonEncode(jsonTable);
            Utility.DebugLog(tempJson);
            callBack(tempJson);
        }
        #endregion

        #region Listener Pack

        /// <summary>
        /// Request an action
        /// </summary>
        /// <param name="callback">Call back.</param>
        /// <param name="type">Type.</param>
        private ListenPack createListenPack(OnCallback callback, CallbackType type)
        {
            return createListenPack(callback, type, null);
        }

        /// <summary>
        /// Requests the action.
        /// </summary>
        /// <param name="callback">Call back.</param>
        /// <param name="type">Type.</param>
        /// <param name="userData">User data.</param>
        private ListenPack createListenPack(OnCallback callback, CallbackType type, object userData)
        {
            ListenPack pack = new ListenPack();
            if (GetListenPack(type) == null)
            {
                pack.packID = (int)type;
                pack.callback = callback;
                pack.userData = userData;

                if (listenPackPool == null)
                {
                    listenPackPool = new Dictionary<int, ListenPack>();
                }
                listenPackPool.Add(pack.packID, pack);
            }
            else
            {
                Utility.DebugLog("Listen Pack already existed");
            }
            return pack;
        }

        /// <summary>
        /// Gets the listener.
        /// </summary>
        /// <returns>The listener.</returns>
        /// <param name="type">Type.</param>
        private ListenPack GetListenPack(CallbackType type)
        {
            if (listenPackPool == null || !listenPackPool.ContainsKey((int)type))
            {
                return null;
            }
            return listenPackPool[(int)type];
        }

        /// <summary>
        /// Calls the action.
        /// </summary>
        /// <param name="pack">Listen Pack.</param>
        /// <param name="isSuccess">If set to <c>true</c> is success.</param>
        /// <param name="userData">User data.</param>
        private void CallAction(ListenPack pack, bool isSuccess, object userData)
        {
            if (pack != null)
            {
                pack.callAction(isSuccess, userData);
            }
        }

        /// <summary>
        /// Removes the pack.
        /// </summary>
        /// <param name="pack">Listen Pack.</param>
        private void RemovePack(ListenPack pack)
        {
            if (pack != null)
            {
                pack.callNoAction();
            }
        }

        #endregion

        #region Inner Class

        public class UserInfo
        {
            public string uid;
            public string name;
            public int gender;
            public string avatarURL;
            public string token;
            public string country;
            public bool isBinding;
            public int error;

            public UserInfo()
            {
                uid = string.Empty;
                name = string.Empty;
                gender = 1;
                avatarURL = string.Empty;
                token = string.Empty;
                country = string.Empty;
                isBinding = false;
                error = -99;
            }
        };

        public class WebLoginInfo
        {
            public string account;
            public string password;
            public string error;

            public WebLoginInfo()
            {
                account = string.Empty;
                password = string.Empty;
                error = string.Empty;
            }
        };

        public class NewStarRatingInfo
        {
            public int status;
            public int selection;
            public string message;

            public NewStarRatingInfo()
            {
                status = -99;
                selection = -1;
                message = string.Empty;
            }
        };

        public class StarRatingInfo
        {
            public int status;
            public string error;

            public StarRatingInfo()
            {
                status = -99;
                error = string.Empty;
            }
        };

        public class SwitchAndBindInfo
        {
            public bool isCancelled;
            public string type;
            public string error;

            public SwitchAndBindInfo()
            {
                isCancelled = false;
                type = string.Empty;
                error = string.Empty;
            }
        };

        public class PurchaseInfo
        {
            public string tradeID;
            public string orderID;
            public int error;

            public PurchaseInfo()
            {
                tradeID = string.Empty;
                orderID = string.Empty;
                error = -1;
            }
        };

        public class ProductInfo
        {
            public Product[] products;

            public ProductInfo()
            {
                products = new Product[0];
            }
        };

        public class Product
        {
            public string id;
            public string currencyCode;
            public string currencySymbol;
            public string price;
            public Product()
            {
                id = string.Empty;
                currencyCode = string.Empty;
                currencySymbol = string.Empty;
                price = string.Empty;
            }
        };


        private class ListenPack
        {
            public int packID;
            public OnCallback callback;
            public object userData;

            public ListenPack() {}

            public void callAction(bool isSuccess, object userData)
            {
                if (listenPackPool != null)
                {
                    listenPackPool.Remove(packID);
                }

                if (callback != null)
                {
                    callback(isSuccess, userData);
                }
            }

            public void callNoAction()
            {
                if (listenPackPool != null)
                {
                    listenPackPool.Remove(packID);
                }
            }
        };
        #endregion
    }

}
