// Stand-in for the Firebase Unity SDK's messaging, namespace Firebase.Messaging: the token and message events that src
// listens to. No push service here: no token is handed out unless a test sets one with FirebaseMessaging.SetTestToken.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public sealed class FirebaseMessage
    {
        public string From { get; set; }

        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; private set; }
    }

    public static class FirebaseMessaging
    {
        private static string s_Token;
        private static EventHandler<TokenReceivedEventArgs> s_TokenReceived;

        /// <summary>Raised with the registration token; a listener added after the token is known gets it at once.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                s_TokenReceived += value;
                if (s_Token != null && value != null)
                {
                    value(null, new TokenReceivedEventArgs(s_Token));
                }
            }
            remove
            {
                s_TokenReceived -= value;
            }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>For tests: the registration token handed out (null: none, the default).</summary>
        public static void SetTestToken(string token)
        {
            s_Token = token;
            if (token != null && s_TokenReceived != null)
            {
                s_TokenReceived(null, new TokenReceivedEventArgs(token));
            }
        }
    }
}
