// Stand-in for the free JSONObject script (stubs/JSONObject), global namespace: a JSON value parsed from
// text. Objects keep keys and values in order (keys, list); numbers are in f, strings in str, booleans in b.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float f;
    public bool b;

    /// <summary>Parses JSON text; text that is not JSON gives a NULL object.</summary>
    public JSONObject(string text)
    {
        try { using (JsonDocument doc = JsonDocument.Parse(text ?? "")) Read(doc.RootElement); }
        catch (JsonException) { }
    }

    JSONObject(JsonElement e) { Read(e); }

    void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                keys = new List<string>();
                list = new List<JSONObject>();
                foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                foreach (JsonElement x in e.EnumerateArray()) list.Add(new JSONObject(x));
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number: type = Type.NUMBER; f = (float)e.GetDouble(); break;
            case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
        }
    }

    public int Count { get { return list == null ? 0 : list.Count; } }

    public JSONObject this[int index] { get { return list[index]; } }

    /// <summary>The value of an object's field, or null.</summary>
    public JSONObject GetField(string name)
    {
        int i = keys == null ? -1 : keys.IndexOf(name);
        return i < 0 ? null : list[i];
    }

    public override string ToString()
    {
        switch (type)
        {
            case Type.STRING: return Quote(str);
            case Type.NUMBER: return f.ToString(CultureInfo.InvariantCulture);
            case Type.BOOL: return b ? "true" : "false";
            case Type.ARRAY: return "[" + string.Join(",", list.ConvertAll(x => x.ToString())) + "]";
            case Type.OBJECT:
                List<string> parts = new List<string>();
                for (int i = 0; i < list.Count; i++) parts.Add(Quote(keys[i]) + ":" + list[i]);
                return "{" + string.Join(",", parts) + "}";
            default: return "null";
        }
    }

    static string Quote(string s)
    {
        return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t") + "\"";
    }
}
