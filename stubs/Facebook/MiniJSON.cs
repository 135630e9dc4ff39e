// Stand-in for the Facebook SDK's Facebook.MiniJSON (stubs/Facebook): a small JSON reader and writer over
// System.Text.Json. Deserialize gives Dictionary<string, object>, List<object>, long, double, string, bool
// or null (null also for text that is not JSON). Facebook.Unity.Utilities.ToJson writes through Serialize.
// Value is the converter Firebase's JsonTree shares.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        static readonly JsonSerializerOptions sWrite = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { using (JsonDocument doc = JsonDocument.Parse(json)) return Value(doc.RootElement); }
            catch (JsonException) { return null; }
        }

        public static string Serialize(object obj) { return JsonSerializer.Serialize(obj, sWrite); }

        internal static object Value(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Value(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray()) l.Add(Value(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
