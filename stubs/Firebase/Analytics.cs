// Stand-in for Firebase.Analytics (stubs/Firebase): no analytics service here, so each event and user
// property the game sends is written to the log.
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string Name;
        public readonly string Value;
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            StringBuilder sb = new StringBuilder("[FirebaseAnalytics] event ").Append(name);
            if (parameters != null)
                foreach (Parameter p in parameters)
                    if (p != null) sb.Append(' ').Append(p.Name).Append('=').Append(p.Value);
            Debug.Log(sb.ToString());
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("[FirebaseAnalytics] user property " + name + "=" + property);
        }
    }
}
