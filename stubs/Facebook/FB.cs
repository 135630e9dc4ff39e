// Stand-in for the Facebook SDK's Facebook.Unity (stubs/Facebook). There is no Facebook here: Init completes
// at once; login signs in as the local user named by the environment variable FB_USER_ID (default
// "fb-local-user") with a token derived from that id; the graph call "/me/friends" answers the ids listed,
// comma-separated, in FB_FRIENDS; any other graph path answers an error.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }

        public static Result Ok(Dictionary<string, object> data)
        {
            string raw = Json.Serialize(data);
            return new Result { RawResult = raw, ResultDictionary = (Dictionary<string, object>)Json.Deserialize(raw) };
        }

        public static Result Fail(string error)
        {
            Dictionary<string, object> data = new Dictionary<string, object> { { "error", error } };
            return new Result { Error = error, RawResult = Json.Serialize(data), ResultDictionary = data };
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        internal AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            Debug.Log("[Facebook] init");
            // Calls onInitComplete at once and never calls onHideUnity, whereas the Facebook SDK
            // calls onHideUnity when its own dialogs cover or uncover the game.
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback = null)
        {
            Result result;
            if (!IsInitialized)
                result = Result.Fail("FB.Init has not been called");
            else
            {
                string id = Environment.GetEnvironmentVariable("FB_USER_ID");
                if (string.IsNullOrEmpty(id)) id = "fb-local-user";
                List<string> perms = new List<string>(permissions ?? new string[0]);
                string token = "EAA" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("fb-token:" + id)));
                // No login dialog is shown and every requested permission is reported as granted,
                // unlike the SDK, where the user sees a dialog and may decline.
                AccessToken.CurrentAccessToken = new AccessToken(token, id);
                result = Result.Ok(new Dictionary<string, object> {
                    { "user_id", id }, { "access_token", token }, { "granted_permission", string.Join(",", perms) } });
                Debug.Log("[Facebook] logged in as " + id);
            }
            if (callback != null) callback(result);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            string path = (query ?? "").Split('?')[0].Trim('/');
            Result result;
            if (!IsLoggedIn)
                result = Result.Fail("An active access token must be used to query information about the current user.");
            else if (method == HttpMethod.GET && path == "me/friends")
            {
                List<object> data = new List<object>();
                foreach (string f in (Environment.GetEnvironmentVariable("FB_FRIENDS") ?? "").Split(','))
                    if (f.Trim().Length > 0) data.Add(new Dictionary<string, object> { { "id", f.Trim() } });
                result = Result.Ok(new Dictionary<string, object> { { "data", data } });
            }
            else
                result = Result.Fail("Unsupported graph request: " + method + " " + query);
            Debug.Log("[Facebook] API " + method + " " + query + (result.Error != null ? " -> error: " + result.Error : " -> " + result.RawResult));
            if (callback != null) callback(result);
        }
    }

    public static class Utilities
    {
        /// <summary>JSON text of a dictionary (nested dictionaries, lists, strings, numbers, bools).</summary>
        public static string ToJson(IDictionary<string, object> dictionary) { return Json.Serialize(dictionary); }
    }
}
