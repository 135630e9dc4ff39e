// Stand-in for the Facebook SDK's Facebook.MiniJSON (stubs/Facebook): a small JSON reader and writer.
// Deserialize gives Dictionary<string, object>, List<object>, long, double, string, bool or null
// (null also for text that is not JSON). Facebook.Unity.Utilities.ToJson writes through Serialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                Parser p = new Parser(json);
                object v = p.Value();
                p.Ws();
                return p.AtEnd ? v : null;
            }
            catch (FormatException) { return null; }
        }

        public static string Serialize(object obj)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        class Parser
        {
            readonly string s;
            int i;
            public Parser(string text) { s = text; }
            public bool AtEnd { get { return i >= s.Length; } }

            public void Ws() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

            char Next()
            {
                Ws();
                if (i >= s.Length) throw new FormatException("unexpected end");
                return s[i];
            }

            void Expect(char c)
            {
                if (Next() != c) throw new FormatException("expected " + c);
                i++;
            }

            public object Value()
            {
                char c = Next();
                if (c == '{')
                {
                    i++;
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    if (Next() == '}') { i++; return d; }
                    while (true)
                    {
                        if (Next() != '"') throw new FormatException("expected key");
                        string key = Str();
                        Expect(':');
                        d[key] = Value();
                        if (Next() == ',') { i++; continue; }
                        Expect('}');
                        return d;
                    }
                }
                if (c == '[')
                {
                    i++;
                    List<object> l = new List<object>();
                    if (Next() == ']') { i++; return l; }
                    while (true)
                    {
                        l.Add(Value());
                        if (Next() == ',') { i++; continue; }
                        Expect(']');
                        return l;
                    }
                }
                if (c == '"') return Str();
                if (c == '-' || char.IsDigit(c)) return Number();
                if (Word("true")) return true;
                if (Word("false")) return false;
                if (Word("null")) return null;
                throw new FormatException("unexpected " + c);
            }

            bool Word(string w)
            {
                if (string.CompareOrdinal(s, i, w, 0, w.Length) != 0) return false;
                i += w.Length;
                return true;
            }

            string Str()
            {
                i++; // opening quote
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    if (i >= s.Length) throw new FormatException("unterminated string");
                    char c = s[i++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (i >= s.Length) throw new FormatException("bad escape");
                    char e = s[i++];
                    switch (e)
                    {
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            if (i + 4 > s.Length) throw new FormatException("bad escape");
                            sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
                            i += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
            }

            object Number()
            {
                int start = i;
                while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
                string t = s.Substring(start, i - start);
                long l;
                if (t.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
                double d;
                if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
                throw new FormatException("bad number " + t);
            }
        }

        static void Write(StringBuilder sb, object v)
        {
            if (v == null) { sb.Append("null"); return; }
            if (v is string || v is char) { Quote(sb, v.ToString()); return; }
            if (v is bool) { sb.Append((bool)v ? "true" : "false"); return; }
            if (v is float || v is double || v is decimal) { sb.Append(Convert.ToDouble(v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (v.GetType().IsPrimitive || v is Enum) { sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)); return; }
            IDictionary d = v as IDictionary;
            if (d != null)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry kv in d)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Quote(sb, kv.Key.ToString());
                    sb.Append(':');
                    Write(sb, kv.Value);
                }
                sb.Append('}');
                return;
            }
            IEnumerable l = v as IEnumerable;
            if (l != null)
            {
                sb.Append('[');
                bool first = true;
                foreach (object x in l)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, x);
                }
                sb.Append(']');
                return;
            }
            Quote(sb, v.ToString());
        }

        static void Quote(StringBuilder sb, string str)
        {
            sb.Append('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
