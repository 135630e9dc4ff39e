// Stand-in for the SimpleJSON-style parser the game imports as namespace JsonData (stubs/JsonData):
// JSONNode.Parse reads JSON text into a tree of nodes (objects, arrays, and leaves kept as text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JsonData
{
    public class JSONNode
    {
        readonly Dictionary<string, JSONNode> mFields;
        readonly List<JSONNode> mItems;

        /// <summary>A leaf's text (a string without quotes, a number or bool as written); "" for containers and null.</summary>
        public string Value { get; private set; }
        public int Count { get { return mFields != null ? mFields.Count : mItems != null ? mItems.Count : 0; } }
        public JSONNode this[string key] { get { JSONNode n; return mFields != null && mFields.TryGetValue(key, out n) ? n : null; } }
        public JSONNode this[int index] { get { return mItems[index]; } }

        JSONNode(string value, Dictionary<string, JSONNode> fields, List<JSONNode> items) { Value = value; mFields = fields; mItems = items; }

        /// <summary>Parses JSON text; throws FormatException when it is not JSON.</summary>
        public static JSONNode Parse(string aJSON)
        {
            int i = 0;
            JSONNode n = Read(aJSON, ref i);
            Ws(aJSON, ref i);
            if (i != aJSON.Length) throw new FormatException("JSON: extra text at " + i);
            return n;
        }

        static void Ws(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static char Peek(string s, ref int i)
        {
            Ws(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON: unexpected end");
            return s[i];
        }

        static JSONNode Read(string s, ref int i)
        {
            char c = Peek(s, ref i);
            if (c == '{')
            {
                Dictionary<string, JSONNode> d = new Dictionary<string, JSONNode>();
                i++;
                if (Peek(s, ref i) == '}') { i++; return new JSONNode("", d, null); }
                while (true)
                {
                    if (Peek(s, ref i) != '"') throw new FormatException("JSON: expected key at " + i);
                    string key = Str(s, ref i);
                    if (Peek(s, ref i) != ':') throw new FormatException("JSON: expected : at " + i);
                    i++;
                    d[key] = Read(s, ref i);
                    char n = Peek(s, ref i);
                    i++;
                    if (n == '}') return new JSONNode("", d, null);
                    if (n != ',') throw new FormatException("JSON: expected , at " + (i - 1));
                }
            }
            if (c == '[')
            {
                List<JSONNode> l = new List<JSONNode>();
                i++;
                if (Peek(s, ref i) == ']') { i++; return new JSONNode("", null, l); }
                while (true)
                {
                    l.Add(Read(s, ref i));
                    char n = Peek(s, ref i);
                    i++;
                    if (n == ']') return new JSONNode("", null, l);
                    if (n != ',') throw new FormatException("JSON: expected , at " + (i - 1));
                }
            }
            if (c == '"') return new JSONNode(Str(s, ref i), null, null);
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || "+-.".IndexOf(s[i]) >= 0)) i++;
            string word = s.Substring(start, i - start);
            double d2;
            if (word == "null") return new JSONNode("", null, null);
            if (word == "true" || word == "false" || double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d2))
                return new JSONNode(word, null, null);
            throw new FormatException("JSON: unexpected '" + word + "' at " + start);
        }

        static string Str(string s, ref int i)
        {
            StringBuilder sb = new StringBuilder();
            i++;
            while (true)
            {
                if (i >= s.Length) throw new FormatException("JSON: unterminated string");
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                char e = i < s.Length ? s[i++] : '\\';
                if (e == 'u' && i + 4 <= s.Length) { sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; }
                else sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
            }
        }
    }
}
