// Stand-in for the free JSONObject script (stubs/JSONObject), global namespace: a JSON value parsed from
// text. Objects keep keys and values in order (keys, list); numbers are in f, strings in str, booleans in b.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float f;
    public bool b;

    JSONObject() { }

    /// <summary>Parses JSON text; text that is not JSON gives a NULL object.</summary>
    public JSONObject(string text)
    {
        try
        {
            int i = 0;
            JSONObject v = Parse(text ?? "", ref i);
            Ws(text, ref i);
            if (i == text.Length) { type = v.type; list = v.list; keys = v.keys; str = v.str; f = v.f; b = v.b; }
        }
        catch (FormatException) { }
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

    static void Ws(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

    static char Peek(string s, ref int i)
    {
        Ws(s, ref i);
        if (i >= s.Length) throw new FormatException("unexpected end");
        return s[i];
    }

    static JSONObject Parse(string s, ref int i)
    {
        char c = Peek(s, ref i);
        JSONObject o = new JSONObject();
        if (c == '{' || c == '[')
        {
            bool isObj = c == '{';
            char end = isObj ? '}' : ']';
            o.type = isObj ? Type.OBJECT : Type.ARRAY;
            o.list = new List<JSONObject>();
            if (isObj) o.keys = new List<string>();
            i++;
            if (Peek(s, ref i) == end) { i++; return o; }
            while (true)
            {
                if (isObj)
                {
                    if (Peek(s, ref i) != '"') throw new FormatException("expected key");
                    o.keys.Add(Str(s, ref i));
                    if (Peek(s, ref i) != ':') throw new FormatException("expected :");
                    i++;
                }
                o.list.Add(Parse(s, ref i));
                char n = Peek(s, ref i);
                i++;
                if (n == end) return o;
                if (n != ',') throw new FormatException("expected ,");
            }
        }
        if (c == '"') { o.type = Type.STRING; o.str = Str(s, ref i); return o; }
        if (c == '-' || char.IsDigit(c))
        {
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            double d;
            if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) throw new FormatException("bad number");
            o.type = Type.NUMBER;
            o.f = (float)d;
            return o;
        }
        foreach (string w in new[] { "true", "false", "null" })
            if (string.CompareOrdinal(s, i, w, 0, w.Length) == 0)
            {
                i += w.Length;
                if (w != "null") { o.type = Type.BOOL; o.b = w == "true"; }
                return o;
            }
        throw new FormatException("unexpected " + c);
    }

    static string Str(string s, ref int i)
    {
        StringBuilder sb = new StringBuilder();
        i++;
        while (true)
        {
            if (i >= s.Length) throw new FormatException("unterminated string");
            char c = s[i++];
            if (c == '"') return sb.ToString();
            if (c != '\\') { sb.Append(c); continue; }
            char e = i < s.Length ? s[i++] : '\\';
            if (e == 'u' && i + 4 <= s.Length) { sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; }
            else sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
        }
    }
}
