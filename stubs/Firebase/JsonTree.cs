// Part of the Firebase stand-in (stubs/Firebase): turns JSON text into the value shapes Firebase hands out
// (Dictionary<string, object>, List<object>, long, double, string, bool, null; read by MiniJSON's converter) and back.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Firebase
{
    internal static class JsonTree
    {
        public static object Parse(string text)
        {
            using (JsonDocument doc = JsonDocument.Parse(text, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                return Facebook.MiniJSON.Json.Value(doc.RootElement);
        }

        /// <summary>A deep copy in Firebase's shapes: integers become long, other numbers double,
        /// dictionaries Dictionary&lt;string, object&gt;, lists List&lt;object&gt;.</summary>
        public static object Normalize(object v)
        {
            if (v == null || v is string || v is bool || v is long || v is double) return v;
            if (v is int || v is short || v is byte || v is uint || v is sbyte || v is ushort) return System.Convert.ToInt64(v);
            if (v is float || v is decimal) return System.Convert.ToDouble(v);
            IDictionary dict = v as IDictionary;
            if (dict != null)
            {
                Dictionary<string, object> d = new Dictionary<string, object>();
                foreach (DictionaryEntry kv in dict) d[kv.Key.ToString()] = Normalize(kv.Value);
                return d;
            }
            IEnumerable list = v as IEnumerable;
            if (list != null)
            {
                List<object> l = new List<object>();
                foreach (object x in list) l.Add(Normalize(x));
                return l;
            }
            return v.ToString();
        }

        public static string ToJson(object v)
        {
            return JsonSerializer.Serialize(v, new JsonSerializerOptions { WriteIndented = true });
        }

        public static string Text(JsonElement e)
        {
            return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        }
    }
}
