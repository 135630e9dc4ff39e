// Stand-in for the SimpleJSON-style parser the game imports as namespace JsonData (stubs/JsonData):
// JSONNode.Parse reads JSON text (through System.Text.Json) into a tree of nodes (objects, arrays, and leaves kept as text).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace JsonData
{
    public class JSONNode
    {
        readonly Dictionary<string, JSONNode> mFields;
        readonly List<JSONNode> mItems;

        /// <summary>A leaf's text (a string without quotes, a number or bool as written); "" for containers and null.</summary>
        public string Value { get; private set; }
        public int Count { get { return mFields != null ? mFields.Count : mItems != null ? mItems.Count : 0; } }

        JSONNode(JsonElement e)
        {
            Value = "";
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    mFields = new Dictionary<string, JSONNode>();
                    foreach (JsonProperty p in e.EnumerateObject()) mFields[p.Name] = new JSONNode(p.Value);
                    break;
                case JsonValueKind.Array:
                    mItems = new List<JSONNode>();
                    foreach (JsonElement x in e.EnumerateArray()) mItems.Add(new JSONNode(x));
                    break;
                case JsonValueKind.String: Value = e.GetString(); break;
                case JsonValueKind.Null: break;
                default: Value = e.GetRawText(); break;
            }
        }

        /// <summary>Parses JSON text; throws FormatException when it is not JSON.</summary>
        public static JSONNode Parse(string aJSON)
        {
            try { using (JsonDocument doc = JsonDocument.Parse(aJSON)) return new JSONNode(doc.RootElement); }
            catch (JsonException e) { throw new FormatException("JSON: " + e.Message, e); }
        }
    }
}
