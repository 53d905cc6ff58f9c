// Stand-in for the QuickBooks Online API (not Intuit's code): the query language (select * from E where .. orderby .. startposition .. maxresults ..).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace QboServer
{
    /// <summary>
    /// Parses a query of the form select * from Entity, with optional where conditions joined by
    /// and, an optional orderby and any startposition or maxresults, and then filters, sorts and
    /// pages JSON rows with it. Any token it does not expect raises a 400 fault. In this stub the
    /// select list must be *, so a field list or count(*) fails to parse, unlike QuickBooks Online,
    /// which accepts both. The like operator is also rejected here as a parse error, although
    /// QuickBooks Online supports it.
    /// </summary>
    internal class QboQuery
    {
        private readonly List<Condition> _conditions = new List<Condition>();
        private List<Token> _tokens;
        private int _pos;
        private string _orderBy;
        private bool _descending;

        public string Entity { get; private set; }
        public int StartPosition { get; private set; } = 1;
        public int MaxResults { get; private set; } = 100;

        public static QboQuery Parse(string text)
        {
            var q = new QboQuery { _tokens = Tokenize(text ?? "") };
            q.Expect("select");
            q.Expect("*");
            q.Expect("from");
            q.Entity = q.Word();
            if (q.Accept("where"))
            {
                do
                {
                    var c = new Condition { Field = q.Word(), Op = q.Next().Text.ToLowerInvariant() };
                    if (c.Op == "in")
                    {
                        q.Expect("(");
                        do
                        {
                            c.Values.Add(q.Next().Text);
                        }
                        while (q.Accept(","));
                        q.Expect(")");
                    }
                    else if (new[] { "=", "!=", "<", ">", "<=", ">=" }.Contains(c.Op))
                    {
                        c.Values.Add(q.Next().Text);
                    }
                    else
                    {
                        throw Error("operator " + c.Op);
                    }
                    q._conditions.Add(c);
                }
                while (q.Accept("and"));
            }
            if (q.Accept("orderby"))
            {
                q._orderBy = q.Word();
                q._descending = q.Accept("desc");
                if (!q._descending) q.Accept("asc");
            }
            while (q._pos < q._tokens.Count)
            {
                if (q.Accept("startposition"))
                {
                    q.StartPosition = Math.Max(1, q.Number());
                }
                else if (q.Accept("maxresults"))
                {
                    q.MaxResults = Math.Min(1000, Math.Max(1, q.Number()));
                }
                else
                {
                    throw Error(q._tokens[q._pos].Text);
                }
            }
            return q;
        }

        public IEnumerable<JObject> Apply(IEnumerable<JObject> rows)
        {
            rows = rows.Where(e => _conditions.All(c => c.Matches(FieldValue(e, c.Field))));
            if (_orderBy != null)
            {
                var cmp = Comparer<string>.Create(Compare);
                rows = _descending ? rows.OrderByDescending(e => FieldValue(e, _orderBy), cmp) : rows.OrderBy(e => FieldValue(e, _orderBy), cmp);
            }
            return rows.Skip(StartPosition - 1).Take(MaxResults);
        }

        // A field by name or dotted path; a reference ({value,name}) compares by its value.
        private static string FieldValue(JObject e, string path)
        {
            JToken t = e;
            foreach (string part in path.Split('.'))
            {
                t = (t as JObject)?.GetValue(part, StringComparison.OrdinalIgnoreCase);
            }
            if (t is JObject o) t = o["value"];
            var v = t as JValue;
            if (v == null || v.Value == null) return null;
            if (v.Type == JTokenType.Boolean) return (bool)v.Value ? "true" : "false";
            return Convert.ToString(v.Value, CultureInfo.InvariantCulture);
        }

        // Numbers compare as numbers, dates as dates, anything else as case-insensitive text; a missing value sorts first.
        private static int Compare(string a, string b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            decimal da, db;
            if (decimal.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out da) && decimal.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out db))
            {
                return da.CompareTo(db);
            }
            DateTimeOffset ta, tb;
            if (DateTimeOffset.TryParse(a, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out ta) && DateTimeOffset.TryParse(b, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out tb))
            {
                return ta.CompareTo(tb);
            }
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private Token Next()
        {
            if (_pos >= _tokens.Count) throw Error("end of query");
            return _tokens[_pos++];
        }

        private bool Accept(string word)
        {
            if (_pos < _tokens.Count && !_tokens[_pos].Quoted && _tokens[_pos].Text.Equals(word, StringComparison.OrdinalIgnoreCase))
            {
                _pos++;
                return true;
            }
            return false;
        }

        private void Expect(string word)
        {
            if (!Accept(word)) throw Error(_pos < _tokens.Count ? _tokens[_pos].Text : "end of query");
        }

        private string Word()
        {
            Token t = Next();
            if (t.Quoted || !(char.IsLetter(t.Text[0]) || t.Text[0] == '_')) throw Error(t.Text);
            return t.Text;
        }

        private int Number()
        {
            Token t = Next();
            int n;
            if (!int.TryParse(t.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) throw Error(t.Text);
            return n;
        }

        private static QboFault Error(string near)
        {
            return new QboFault(400, "Error parsing query", "QueryParserError: Encountered \"" + near + "\"", "4000");
        }

        private static List<Token> Tokenize(string s)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char ch = s[i];
                if (char.IsWhiteSpace(ch))
                {
                    i++;
                }
                else if (ch == '\'')
                {
                    var sb = new StringBuilder();
                    for (i++; ; i++)
                    {
                        if (i >= s.Length) throw Error("unterminated string");
                        if (s[i] == '\\' && i + 1 < s.Length) sb.Append(s[++i]);
                        else if (s[i] == '\'' && i + 1 < s.Length && s[i + 1] == '\'') sb.Append(s[++i]);
                        else if (s[i] == '\'') break;
                        else sb.Append(s[i]);
                    }
                    i++;
                    tokens.Add(new Token { Text = sb.ToString(), Quoted = true });
                }
                else if ("!<>".IndexOf(ch) >= 0 && i + 1 < s.Length && s[i + 1] == '=')
                {
                    tokens.Add(new Token { Text = s.Substring(i, 2) });
                    i += 2;
                }
                else if ("=<>(),*".IndexOf(ch) >= 0)
                {
                    tokens.Add(new Token { Text = ch.ToString() });
                    i++;
                }
                else
                {
                    int start = i;
                    while (i < s.Length && !char.IsWhiteSpace(s[i]) && "=!<>(),*'".IndexOf(s[i]) < 0) i++;
                    if (i == start) throw Error(ch.ToString());
                    tokens.Add(new Token { Text = s.Substring(start, i - start) });
                }
            }
            return tokens;
        }

        private class Token
        {
            public string Text;
            public bool Quoted;
        }

        private class Condition
        {
            public string Field;
            public string Op;
            public readonly List<string> Values = new List<string>();

            public bool Matches(string actual)
            {
                if (actual == null) return false;
                switch (Op)
                {
                    case "in": return Values.Any(v => Compare(actual, v) == 0);
                    case "=": return Compare(actual, Values[0]) == 0;
                    case "!=": return Compare(actual, Values[0]) != 0;
                    case "<": return Compare(actual, Values[0]) < 0;
                    case ">": return Compare(actual, Values[0]) > 0;
                    case "<=": return Compare(actual, Values[0]) <= 0;
                    default: return Compare(actual, Values[0]) >= 0;
                }
            }
        }
    }
}
