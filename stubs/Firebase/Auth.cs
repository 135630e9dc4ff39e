// Stand-in for Firebase.Auth (stubs/Firebase): signing in with a Facebook credential gives a user whose
// id is derived from the token (a stable hash), and StateChanged is raised. The user lasts for the session.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
    public class Credential
    {
        public readonly string Provider;
        public readonly string Token;
        internal Credential(string provider, string token) { Provider = provider; Token = token; }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken) { return new Credential("facebook.com", accessToken); }
    }

    public class FirebaseUser
    {
        public string UserId { get; private set; }
        /// <summary>The provider gives no profile here, so there is no name.</summary>
        public string DisplayName { get; private set; }

        internal FirebaseUser(string userId) { UserId = userId; }
    }

    public class FirebaseAuth
    {
        static FirebaseAuth sDefault;
        public static FirebaseAuth DefaultInstance { get { return sDefault ?? (sDefault = new FirebaseAuth()); } }

        public FirebaseUser CurrentUser { get; private set; }
        public event EventHandler StateChanged;

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            if (credential == null || string.IsNullOrEmpty(credential.Token))
                return Task.FromException<FirebaseUser>(new ArgumentException("invalid credential"));
            // 28 characters, like Firebase user ids, from the token's SHA-256
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(credential.Provider + ":" + credential.Token));
            string id = Convert.ToBase64String(hash).Replace('+', 'A').Replace('/', 'B').Substring(0, 28);
            CurrentUser = new FirebaseUser(id);
            Debug.Log("[FirebaseAuth] signed in " + id + " with " + credential.Provider);
            if (StateChanged != null) StateChanged(this, EventArgs.Empty);
            return Task.FromResult(CurrentUser);
        }
    }
}
