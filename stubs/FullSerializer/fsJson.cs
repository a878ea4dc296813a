// Stand-in for FullSerializer (FullSerializer): JSON text to fsData and back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FullSerializer
{
    public static class fsJsonParser
    {
        // Throws when the text is not one valid JSON value.
        public static fsData Parse(string input)
        {
            fsData data;
            fsResult result = Parse(input, out data);
            if (result.Failed) throw result.AsException;
            return data;
        }

        public static fsResult Parse(string input, out fsData data)
        {
            data = null;
            if (input == null) return fsResult.Fail("No JSON text (null)");
            var p = new Reader(input);
            try
            {
                p.SkipSpace();
                data = p.Value();
                p.SkipSpace();
                if (p.Pos < input.Length) p.Error("unexpected text after the JSON value");
                return fsResult.Success;
            }
            catch (FormatException e)
            {
                data = null;
                return fsResult.Fail(e.Message);
            }
        }

        private sealed class Reader
        {
            private readonly string _s;
            public int Pos;

            public Reader(string s) { _s = s; }

            public void Error(string what)
            {
                int line = 1, col = 1;
                for (int i = 0; i < Pos && i < _s.Length; i++) { if (_s[i] == '\n') { line++; col = 1; } else col++; }
                throw new FormatException("JSON parse error at line " + line + ", column " + col + ": " + what);
            }

            public void SkipSpace()
            {
                while (Pos < _s.Length)
                {
                    char c = _s[Pos];
                    if (char.IsWhiteSpace(c) || c == '\uFEFF') Pos++;
                    else if (c == '/' && Pos + 1 < _s.Length && _s[Pos + 1] == '/') { while (Pos < _s.Length && _s[Pos] != '\n') Pos++; }
                    else if (c == '/' && Pos + 1 < _s.Length && _s[Pos + 1] == '*')
                    {
                        int end = _s.IndexOf("*/", Pos + 2, StringComparison.Ordinal);
                        if (end < 0) Error("unclosed comment");
                        Pos = end + 2;
                    }
                    else break;
                }
            }

            private char Peek() { if (Pos >= _s.Length) Error("unexpected end of text"); return _s[Pos]; }

            private void Expect(char c) { if (Peek() != c) Error("expected '" + c + "'"); Pos++; }

            private bool Word(string w)
            {
                if (string.CompareOrdinal(_s, Pos, w, 0, w.Length) != 0) return false;
                Pos += w.Length;
                return true;
            }

            public fsData Value()
            {
                char c = Peek();
                switch (c)
                {
                    case '{': return Object();
                    case '[': return Array();
                    case '"': return new fsData(String());
                }
                if (Word("true")) return new fsData(true);
                if (Word("false")) return new fsData(false);
                if (Word("null")) return new fsData();
                if (c == '-' || (c >= '0' && c <= '9')) return Number();
                Error("unexpected character '" + c + "'");
                return null;
            }

            private fsData Object()
            {
                Expect('{');
                var dict = new Dictionary<string, fsData>(StringComparer.Ordinal);
                SkipSpace();
                if (Peek() == '}') { Pos++; return new fsData(dict); }
                while (true)
                {
                    SkipSpace();
                    if (Peek() != '"') Error("expected a quoted key");
                    string key = String();
                    SkipSpace();
                    Expect(':');
                    SkipSpace();
                    dict[key] = Value();
                    SkipSpace();
                    if (Peek() == ',') { Pos++; continue; }
                    Expect('}');
                    return new fsData(dict);
                }
            }

            private fsData Array()
            {
                Expect('[');
                var list = new List<fsData>();
                SkipSpace();
                if (Peek() == ']') { Pos++; return new fsData(list); }
                while (true)
                {
                    SkipSpace();
                    list.Add(Value());
                    SkipSpace();
                    if (Peek() == ',') { Pos++; continue; }
                    Expect(']');
                    return new fsData(list);
                }
            }

            private string String()
            {
                Expect('"');
                var sb = new StringBuilder();
                while (true)
                {
                    char c = Peek();
                    Pos++;
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    char e = Peek();
                    Pos++;
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case '/': sb.Append('/'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            int code = 0;
                            if (Pos + 4 > _s.Length || !int.TryParse(_s.Substring(Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                                Error("bad \\u escape");
                            sb.Append((char)code);
                            Pos += 4;
                            break;
                        default: Error("bad escape '\\" + e + "'"); break;
                    }
                }
            }

            // Whole numbers become Int64 (Double when too large); anything with '.', 'e' or 'E' becomes Double.
            private fsData Number()
            {
                int start = Pos;
                bool isDouble = false;
                if (_s[Pos] == '-') Pos++;
                while (Pos < _s.Length)
                {
                    char c = _s[Pos];
                    if (c >= '0' && c <= '9') Pos++;
                    else if (c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-') { isDouble = true; Pos++; }
                    else break;
                }
                string text = _s.Substring(start, Pos - start);
                long l;
                // An integer too large for a long falls back to a Double here. FullSerializer's
                // parser fails with a bad Int64 format instead.
                if (!isDouble && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return new fsData(l);
                double d;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return new fsData(d);
                Pos = start;
                Error("bad number '" + text + "'");
                return null;
            }
        }
    }

    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data)
        {
            var sb = new StringBuilder();
            Write(sb, data, -1);
            return sb.ToString();
        }

        // Two spaces per level, one member or item per line.
        public static string PrettyJson(fsData data)
        {
            var sb = new StringBuilder();
            Write(sb, data, 0);
            return sb.ToString();
        }

        // indent < 0: compressed.
        private static void Write(StringBuilder sb, fsData data, int indent)
        {
            switch (data == null ? fsDataType.Null : data.Type)
            {
                case fsDataType.Null: sb.Append("null"); break;
                case fsDataType.Boolean: sb.Append(data.AsBool ? "true" : "false"); break;
                case fsDataType.Int64: sb.Append(data.AsInt64.ToString(CultureInfo.InvariantCulture)); break;
                case fsDataType.Double: sb.Append(Number(data.AsDouble)); break;
                case fsDataType.String: Quote(sb, data.AsString); break;
                case fsDataType.Array:
                {
                    var list = data.AsList;
                    if (list.Count == 0) { sb.Append("[]"); break; }
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        if (indent >= 0) NewLine(sb, indent + 1);
                        Write(sb, list[i], indent < 0 ? -1 : indent + 1);
                    }
                    NewLine(sb, indent);
                    sb.Append(']');
                    break;
                }
                case fsDataType.Object:
                {
                    var dict = data.AsDictionary;
                    if (dict.Count == 0) { sb.Append("{}"); break; }
                    sb.Append('{');
                    bool first = true;
                    foreach (var pair in dict)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        if (indent >= 0) NewLine(sb, indent + 1);
                        Quote(sb, pair.Key);
                        sb.Append(indent < 0 ? ":" : ": ");
                        Write(sb, pair.Value, indent < 0 ? -1 : indent + 1);
                    }
                    NewLine(sb, indent);
                    sb.Append('}');
                    break;
                }
            }
        }

        private static void NewLine(StringBuilder sb, int indent)
        {
            if (indent < 0) return;
            sb.Append('\n');
            sb.Append(' ', indent * 2);
        }

        // Shortest text that reads back to the same double; JSON has no NaN or infinities, so those are strings.
        private static string Number(double d)
        {
            // NaN and the infinities are written as JSON strings here, so they parse back as
            // String fsData. FullSerializer writes them without quotes.
            if (double.IsNaN(d)) return "\"NaN\"";
            if (double.IsPositiveInfinity(d)) return "\"Infinity\"";
            if (double.IsNegativeInfinity(d)) return "\"-Infinity\"";
            // A whole value such as 1.0 prints as 1 here and parses back as Int64. FullSerializer
            // appends ".0" so the value reads back as a Double.
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        private static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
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
