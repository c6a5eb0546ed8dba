// Stand-in for the MYOB AccountRight API SDK: evaluates the OData query strings the library sends
// ("$filter = A eq 'x' and B eq true & $orderby=C", guid'..', Lines/all(x: x/Number eq '..'))
// against the local store, as the AccountRight service would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace MYOB.AccountRight.SDK.Services
{
    internal static class ODataQuery
    {
        public static List<T> Apply<T>(List<T> items, string queryString, string orderBy)
        {
            string filter = null;
            if (!string.IsNullOrWhiteSpace(queryString))
            {
                foreach (var part in Regex.Split(queryString.Trim().TrimStart('?'), @"&\s*(?=\$)"))
                {
                    int eq = part.IndexOf('=');
                    if (eq < 0) continue;
                    string key = part.Substring(0, eq).Trim();
                    string value = part.Substring(eq + 1).Trim();
                    // Only $filter and $orderby are understood, and any other option gives a 400,
                    // unlike the AccountRight API, which also accepts $top and $skip for paging.
                    if (key == "$filter") filter = value;
                    else if (key == "$orderby") orderBy = orderBy ?? value;
                    else throw new ApiOperationException(string.Format("(400) Bad Request: unknown query option '{0}'", key));
                }
            }

            IEnumerable<T> result = items;
            if (!string.IsNullOrWhiteSpace(filter))
            {
                var parser = new Parser(filter);
                var expr = parser.ParseExpression();
                parser.ExpectEnd();
                result = result.Where(i => IsTrue(expr(new Scope(i))));
            }
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                var parts = orderBy.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Func<T, object> key = i => Resolve(i, parts[0]);
                bool desc = parts.Length > 1 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                result = desc ? result.OrderByDescending(key, Comparer) : result.OrderBy(key, Comparer);
            }
            return result.ToList();
        }

        static readonly IComparer<object> Comparer = Comparer<object>.Create((a, b) => Compare(a, b));

        class Scope
        {
            public Scope(object root) { Root = root; }
            public object Root;
            public Dictionary<string, object> Vars = new Dictionary<string, object>();
        }

        static bool IsTrue(object o) { return o is bool && (bool)o; }

        static object Resolve(object target, string path)
        {
            foreach (var segment in path.Split('/'))
            {
                if (target == null) return null;
                var prop = target.GetType().GetProperty(segment, BindingFlags.Public | BindingFlags.Instance);
                if (prop == null)
                    throw new ApiOperationException(string.Format("(400) Bad Request: Could not find a property named '{0}' on type '{1}'", segment, target.GetType().Name));
                target = prop.GetValue(target, null);
            }
            return target;
        }

        static object Normalise(object v)
        {
            if (v == null) return null;
            if (v is Enum) return v.ToString();
            if (v is int || v is long || v is short || v is double || v is float) return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
            return v;
        }

        static int Compare(object a, object b)
        {
            a = Normalise(a); b = Normalise(b);
            if (a == null && b == null) return 0;
            if (a == null) return -1;
            if (b == null) return 1;
            if (a is string || b is string)
                return string.Compare(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
            if (a is IComparable && a.GetType() == b.GetType()) return ((IComparable)a).CompareTo(b);
            throw new ApiOperationException(string.Format("(400) Bad Request: cannot compare {0} with {1}", a.GetType().Name, b.GetType().Name));
        }

        delegate object Expr(Scope scope);

        class Parser
        {
            readonly List<string> tokens = new List<string>();
            int pos;

            public Parser(string text)
            {
                var rx = new Regex(@"\s*(guid'[^']*'|'(?:[^']|'')*'|[A-Za-z_][A-Za-z0-9_/]*|-?\d+(?:\.\d+)?|[():,])");
                int i = 0;
                while (i < text.Length)
                {
                    if (char.IsWhiteSpace(text[i])) { i++; continue; }
                    var m = rx.Match(text, i);
                    if (!m.Success || m.Index != i)
                        throw new ApiOperationException(string.Format("(400) Bad Request: syntax error at position {0} in '{1}'", i, text));
                    tokens.Add(m.Groups[1].Value);
                    i += m.Length;
                }
            }

            string Peek { get { return pos < tokens.Count ? tokens[pos] : null; } }

            string Next()
            {
                if (pos >= tokens.Count) throw new ApiOperationException("(400) Bad Request: unexpected end of $filter");
                return tokens[pos++];
            }

            void Expect(string t)
            {
                var n = Next();
                if (n != t) throw new ApiOperationException(string.Format("(400) Bad Request: expected '{0}' but found '{1}'", t, n));
            }

            public void ExpectEnd()
            {
                if (Peek != null) throw new ApiOperationException(string.Format("(400) Bad Request: unexpected '{0}' in $filter", Peek));
            }

            public Expr ParseExpression()
            {
                var left = ParseAnd();
                while (Peek == "or")
                {
                    Next();
                    var l = left; var r = ParseAnd();
                    left = s => IsTrue(l(s)) || IsTrue(r(s));
                }
                return left;
            }

            Expr ParseAnd()
            {
                var left = ParseComparison();
                while (Peek == "and")
                {
                    Next();
                    var l = left; var r = ParseComparison();
                    left = s => IsTrue(l(s)) && IsTrue(r(s));
                }
                return left;
            }

            Expr ParseComparison()
            {
                if (Peek == "not")
                {
                    Next();
                    var inner = ParseComparison();
                    return s => !IsTrue(inner(s));
                }
                var left = ParsePrimary();
                var op = Peek;
                if (op == "eq" || op == "ne" || op == "gt" || op == "ge" || op == "lt" || op == "le")
                {
                    Next();
                    var right = ParsePrimary();
                    return s =>
                    {
                        int c = Compare(left(s), right(s));
                        switch (op)
                        {
                            case "eq": return c == 0;
                            case "ne": return c != 0;
                            case "gt": return c > 0;
                            case "ge": return c >= 0;
                            case "lt": return c < 0;
                            default: return c <= 0;
                        }
                    };
                }
                return left;
            }

            Expr ParsePrimary()
            {
                var t = Next();
                if (t == "(")
                {
                    var e = ParseExpression();
                    Expect(")");
                    return e;
                }
                if (t.StartsWith("guid'"))
                {
                    Guid g;
                    if (!Guid.TryParse(t.Substring(5, t.Length - 6), out g))
                        throw new ApiOperationException(string.Format("(400) Bad Request: invalid guid literal {0}", t));
                    return s => g;
                }
                if (t.StartsWith("'"))
                {
                    var str = t.Substring(1, t.Length - 2).Replace("''", "'");
                    return s => str;
                }
                if (t == "true") return s => true;
                if (t == "false") return s => false;
                if (t == "null") return s => null;
                if (char.IsDigit(t[0]) || t[0] == '-')
                {
                    var d = decimal.Parse(t, CultureInfo.InvariantCulture);
                    return s => d;
                }

                // a property path, perhaps rooted at a lambda variable, perhaps ending in any/all
                var segments = t.Split('/');
                string last = segments[segments.Length - 1];
                if ((last == "any" || last == "all") && Peek == "(")
                {
                    string collectionPath = string.Join("/", segments.Take(segments.Length - 1));
                    Next();
                    string variable = Next();
                    Expect(":");
                    var body = ParseExpression();
                    Expect(")");
                    bool all = last == "all";
                    return s =>
                    {
                        var items = (PathValue(s, collectionPath) as IEnumerable) ?? new object[0];
                        foreach (var item in items)
                        {
                            s.Vars[variable] = item;
                            bool r = IsTrue(body(s));
                            s.Vars.Remove(variable);
                            if (all && !r) return false;
                            if (!all && r) return true;
                        }
                        return all;
                    };
                }
                return s => PathValue(s, t);
            }

            static object PathValue(Scope s, string path)
            {
                var segments = path.Split(new[] { '/' }, 2);
                object v;
                if (s.Vars.TryGetValue(segments[0], out v))
                    return segments.Length == 1 ? v : Resolve(v, segments[1]);
                return Resolve(s.Root, path);
            }
        }
    }
}
