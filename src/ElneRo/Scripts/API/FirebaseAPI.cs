/*
 * Subscribes to Firebase Cloud Messaging events once and forwards each registration token and
 * incoming message to delegates supplied through Init. The singleton persists across scene loads,
 * and a later Init only replaces the delegates. It also keeps the same kind of static ListenPack
 * registry as the Facebook wrapper, keyed by CallbackType, with at most one pending pack per type.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.Messaging;

namespace ElneRo
{
    public class FirebaseAPI : MonoBehaviourSingleton<FirebaseAPI>
    {
        public delegate void OnCallback(bool isSuccess, object userData);
        public delegate void TokenDelegate(string token);
        /// <summary>
        /// Replaced on each Init; OnTokenReceived passes it only the token string.
        /// </summary>
        public TokenDelegate onToken;
        public delegate void MessageDelegate(string from, IDictionary<string, string> message);
        public MessageDelegate onMessage;

        public enum CallbackType
        {
            Init
        }

        /// <summary>
        /// Pool entry; unlike callAction, callActionNoRemove fires the callback while leaving the
        /// pack registered, so it can fire more than once.
        /// </summary>
        private class ListenPack
        {
            public int packID;
            public OnCallback callback;
            public object userData;
            public ListenPack() { }
            public void callAction(bool isSuccess, object userData)
            {
                if (FirebaseAPI.listenPackPool != null) FirebaseAPI.listenPackPool.Remove(packID);
                if (callback != null) callback(isSuccess, userData);
            }
            public void callNoAction()
            {
                if (FirebaseAPI.listenPackPool != null) FirebaseAPI.listenPackPool.Remove(packID);
            }
            public void callActionNoRemove(bool isSuccess, object userData)
            {
                if (callback != null) callback(isSuccess, userData);
            }
        }

        private bool m_IsReady = false;
        /// <summary>
        /// Set after the first subscription, so the static FirebaseMessaging events are hooked only
        /// once for the life of the app.
        /// </summary>
        private bool m_Init = false;
        private static Dictionary<int, ListenPack> listenPackPool;

        public bool IsReady
        {
            get { return m_IsReady; }
        }

        #region Initializer
        /// <summary>
        /// Delegates are replaced on every call, but the event subscription runs only on the first
        /// call, so repeated Init calls do not deliver each event several times.
        /// </summary>
        public void Init(TokenDelegate tokenDelegate, MessageDelegate messageDelegate, object userData = null)
        {
            onToken = tokenDelegate;
            onMessage = messageDelegate;
            if (!m_Init)
            {
                FirebaseMessaging.TokenReceived += OnTokenReceived;
                FirebaseMessaging.MessageReceived += OnMessageReceived;
                m_Init = true;
            }
        }

        /// <summary>
        /// The delegate is read when the event fires, so a delegate swapped in by a later Init
        /// applies to every event after it.
        /// </summary>
        private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            if (onToken != null) onToken(token.Token);
        }

        private void OnMessageReceived(object sender, MessageReceivedEventArgs message)
        {
            // Passes the sender and the message's data map as received.
            if (onMessage != null) onMessage(message.Message.From, message.Message.Data);
        }
        #endregion

        protected override void OnAwake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private ListenPack createListenPack(OnCallback callback, CallbackType type)
        {
            return createListenPack(callback, type, null);
        }

        /// <summary>
        /// Same behaviour as in FBAPI: a type that is already pending gets back an unregistered
        /// pack with no callback or userData.
        /// </summary>
        private ListenPack createListenPack(OnCallback callback, CallbackType type, object userData)
        {
            var pack = new ListenPack();
            if (GetListenPack(type) == null)
            {
                pack.packID = (int)type;
                pack.callback = callback;
                pack.userData = userData;
                if (listenPackPool == null) listenPackPool = new Dictionary<int, ListenPack>();
                listenPackPool.Add(pack.packID, pack);
            }
            else
            {
                Utility.DebugLog("Listen Pack already existed");
            }

            return pack;
        }

        private ListenPack GetListenPack(CallbackType type)
        {
            var packID = (int)type;
            if (listenPackPool == null || !listenPackPool.ContainsKey(packID)) return null;
            return listenPackPool[packID];
        }

        private void CallAction(ListenPack pack, bool isSuccess, object userData)
        {
            if (pack != null) pack.callAction(isSuccess, userData);
        }
    }
}
