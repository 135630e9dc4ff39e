// Stand-in for Firebase.Messaging (stubs/Firebase): there is no push service here, so these events never fire.
using System;

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }
    }

    public class MessageReceivedEventArgs : EventArgs { }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}
