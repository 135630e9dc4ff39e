// Stand-in for Firebase.RemoteConfig, the pre-v7 static API (stubs/Firebase): a fetch reads the JSON file
// named by the environment variable REMOTE_CONFIG, an object of key -> value (a JSON object value is kept
// as its JSON text). No variable or no readable file: the fetch fails (LastFetchStatus.Failure, reason Error).
// ActivateFetched makes the fetched values the current ones.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Throttled, Error }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    /// <summary>A value as text, read as the type asked for.</summary>
    public struct ConfigValue
    {
        readonly string mText;
        internal ConfigValue(string text) { mText = text; }

        public string StringValue { get { return mText ?? ""; } }

        /// <summary>Text that is not a number throws FormatException, as the SDK's conversions do.</summary>
        public double DoubleValue { get { return double.Parse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture); } }

        public long LongValue { get { return long.Parse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture); } }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly ConfigInfo sInfo = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };
        static Dictionary<string, string> sFetched;
        static Dictionary<string, string> sActive = new Dictionary<string, string>();

        public static ConfigInfo Info { get { return sInfo; } }
        public static IEnumerable<string> Keys { get { return new List<string>(sActive.Keys); } }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            string file = Environment.GetEnvironmentVariable("REMOTE_CONFIG");
            try
            {
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                    throw new IOException("remote config not reachable" + (string.IsNullOrEmpty(file) ? "" : ": " + file));
                Dictionary<string, string> values = new Dictionary<string, string>();
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        values[p.Name] = JsonTree.Text(p.Value);
                sFetched = values;
                sInfo.LastFetchStatus = LastFetchStatus.Success;
                sInfo.FetchTime = DateTime.Now;
                Debug.Log("[RemoteConfig] fetched " + values.Count + " values from " + file);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                sInfo.LastFetchStatus = LastFetchStatus.Failure;
                sInfo.LastFetchFailureReason = FetchFailureReason.Error;
                Debug.Log("[RemoteConfig] fetch failed: " + e.Message);
                return Task.FromException(e);
            }
        }

        /// <summary>Makes the last fetched values current; false when nothing new was fetched.</summary>
        public static bool ActivateFetched()
        {
            if (sFetched == null) return false;
            sActive = sFetched;
            sFetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            string text;
            return new ConfigValue(sActive.TryGetValue(key, out text) ? text : "");
        }
    }
}
