// Stand-in for the Atlas server (stubs/AtlasServer): evaluates the $filter and $orderby
// expressions that the data-service client generates: or/and/not, the comparisons, property
// paths through to-one navigation properties, literals and the string functions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace AtlasServer
{
    public class Filter
    {
        private static readonly Regex TokenPattern = new Regex(
            @"\G\s*(?:(?<str>'(?:[^']|'')*')|(?<typed>(?:datetime|guid|datetimeoffset|time|X|binary)'[^']*')|(?<num>-?\d+(?:\.\d+)?(?:[eE][+-]?\d+)?[LlMmDdFf]?)|(?<name>[A-Za-z_][\w.]*)|(?<sym>[()/,]))");

        private readonly List<string> tokens = new List<string>();
        private readonly Store store;
        private EntitySet set;
        private int position;

        public Filter(Store store, string text)
        {
            this.store = store;
            var at = 0;
            text = text.Trim();
            while (at < text.Length)
            {
                var match = TokenPattern.Match(text, at);
                if (!match.Success || match.Length == 0)
                {
                    throw new FormatException("Unexpected text at " + at + " in " + text);
                }

                tokens.Add(match.Value.Trim());
                at += match.Length;
            }
        }

        /// <summary>Turns a $filter into a test of a row of the set.</summary>
        public static Func<Row, bool> Where(Store store, EntitySet set, string text)
        {
            var filter = new Filter(store, text) { set = set };
            var expression = filter.ParseOr();
            filter.Expect(null);
            return row => expression(row) is bool b && b;
        }

        /// <summary>Orders rows by a $orderby list such as "LastName,FirstName desc".</summary>
        public static IEnumerable<Row> OrderBy(Store store, EntitySet set, IEnumerable<Row> rows, string text)
        {
            IOrderedEnumerable<Row> ordered = null;
            foreach (var part in text.Split(','))
            {
                var words = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var filter = new Filter(store, words[0]) { set = set };
                var key = filter.ParsePrimary();
                var descending = words.Length > 1 && words[1] == "desc";
                var comparer = Comparer<object>.Create(Compare);
                ordered = ordered == null
                    ? (descending ? rows.OrderByDescending(key, comparer) : rows.OrderBy(key, comparer))
                    : (descending ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer));
            }

            return ordered ?? rows;
        }

        private string Peek => position < tokens.Count ? tokens[position] : null;

        private string Next() => tokens[position++];

        private void Expect(string token)
        {
            if (Peek != token)
            {
                throw new FormatException("Expected " + (token ?? "the end") + " but found " + (Peek ?? "the end"));
            }

            if (token != null)
            {
                position++;
            }
        }

        private Func<Row, object> ParseOr()
        {
            var left = ParseAnd();
            while (Peek == "or")
            {
                Next();
                var l = left;
                var right = ParseAnd();
                left = row => l(row) is true || right(row) is true;
            }

            return left;
        }

        private Func<Row, object> ParseAnd()
        {
            var left = ParseComparison();
            while (Peek == "and")
            {
                Next();
                var l = left;
                var right = ParseComparison();
                left = row => l(row) is true && right(row) is true;
            }

            return left;
        }

        private Func<Row, object> ParseComparison()
        {
            var left = ParseUnary();
            var op = Peek;
            // Only the six comparison operators are read here; the OData arithmetic operators add,
            // sub, mul, div and mod are not, so a filter that uses one ends in a FormatException
            // from the final Expect in Where.
            if (op != "eq" && op != "ne" && op != "lt" && op != "le" && op != "gt" && op != "ge")
            {
                return left;
            }

            Next();
            var right = ParseUnary();
            return row =>
            {
                object a = left(row), b = right(row);
                if (op == "eq")
                {
                    return Compare(a, b) == 0;
                }

                if (op == "ne")
                {
                    return Compare(a, b) != 0;
                }

                if (a == null || b == null)
                {
                    return false;
                }

                var c = Compare(a, b);
                return op == "lt" ? c < 0 : op == "le" ? c <= 0 : op == "gt" ? c > 0 : c >= 0;
            };
        }

        private Func<Row, object> ParseUnary()
        {
            if (Peek == "not")
            {
                Next();
                var operand = ParseUnary();
                return row => !(operand(row) is true);
            }

            return ParsePrimary();
        }

        private Func<Row, object> ParsePrimary()
        {
            var token = Next();
            if (token == "(")
            {
                var inner = ParseOr();
                Expect(")");
                return inner;
            }

            var literal = Literal(token, out var isLiteral);
            if (isLiteral)
            {
                return row => literal;
            }

            if (Peek == "(")
            {
                Next();
                var args = new List<Func<Row, object>>();
                while (Peek != ")")
                {
                    args.Add(ParseOr());
                    if (Peek == ",")
                    {
                        Next();
                    }
                }

                Expect(")");
                return Function(token, args);
            }

            var path = new List<string> { token };
            while (Peek == "/")
            {
                Next();
                path.Add(Next());
            }

            return Member(set, path);
        }

        private Func<Row, object> Member(EntitySet from, List<string> path)
        {
            var navigation = from.Navigation(path[0]);
            if (navigation == null)
            {
                if (from.Property(path[0]) == null)
                {
                    throw new FormatException("No property " + path[0] + " on " + from.Name);
                }

                return row => row[path[0]];
            }

            var rest = Member(store.Sets[navigation.Target], path.Skip(1).ToList());
            return row =>
            {
                var target = store.Follow(row, navigation).FirstOrDefault();
                return target == null ? null : rest(target);
            };
        }

        private static Func<Row, object> Function(string name, List<Func<Row, object>> args)
        {
            string S(Row row, int i) => args[i](row) as string;
            switch (name)
            {
                case "substringof":
                    return row => S(row, 1) != null && S(row, 0) != null && S(row, 1).Contains(S(row, 0));
                case "startswith":
                    return row => S(row, 0) != null && S(row, 1) != null && S(row, 0).StartsWith(S(row, 1), StringComparison.Ordinal);
                case "endswith":
                    return row => S(row, 0) != null && S(row, 1) != null && S(row, 0).EndsWith(S(row, 1), StringComparison.Ordinal);
                case "tolower":
                    return row => S(row, 0)?.ToLowerInvariant();
                case "toupper":
                    return row => S(row, 0)?.ToUpperInvariant();
                case "trim":
                    return row => S(row, 0)?.Trim();
                case "length":
                    return row => S(row, 0)?.Length;
                case "indexof":
                    return row => S(row, 0)?.IndexOf(S(row, 1) ?? string.Empty, StringComparison.Ordinal);
                case "concat":
                    return row => S(row, 0) + S(row, 1);
                case "substring":
                    return row => args.Count > 2
                        ? S(row, 0)?.Substring(Convert.ToInt32(args[1](row)), Convert.ToInt32(args[2](row)))
                        : S(row, 0)?.Substring(Convert.ToInt32(args[1](row)));
                // Any function beyond these ten, such as replace, round, year or month, which
                // OData version 2 defines, gives a FormatException in this stub.
                default:
                    throw new FormatException("Unknown function " + name);
            }
        }

        private static object Literal(string token, out bool isLiteral)
        {
            isLiteral = true;
            if (token.StartsWith("'"))
            {
                return token.Substring(1, token.Length - 2).Replace("''", "'");
            }

            if (token == "null")
            {
                return null;
            }

            if (token == "true" || token == "false")
            {
                return token == "true";
            }

            if (char.IsDigit(token[0]) || token[0] == '-')
            {
                // The d and f suffixes, which OData gives to Edm.Double and Edm.Single literals,
                // yield a decimal here, as does any number with a point or an exponent; only L
                // gives a long.
                var suffix = char.ToUpperInvariant(token[token.Length - 1]);
                var digits = char.IsLetter(suffix) ? token.Substring(0, token.Length - 1) : token;
                return suffix == 'L' ? long.Parse(digits, CultureInfo.InvariantCulture)
                    : char.IsLetter(suffix) || digits.Contains(".") || digits.Contains("E") || digits.Contains("e") ? (object)decimal.Parse(digits, NumberStyles.Float, CultureInfo.InvariantCulture)
                    : int.Parse(digits, CultureInfo.InvariantCulture);
            }

            var quote = token.IndexOf('\'');
            if (quote > 0)
            {
                var value = token.Substring(quote + 1, token.Length - quote - 2);
                // Every typed literal other than guid is read as a DateTime, including time and
                // binary literals, which OData defines as a duration and as bytes.
                return token.StartsWith("guid") ? (object)Guid.Parse(value) : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            isLiteral = false;
            return null;
        }

        /// <summary>Compares two values: numbers by value, texts ordinally, nulls first.</summary>
        public static int Compare(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }

            // A string against a value of another type is compared as text here, as in Name eq 1,
            // whereas OData expects both sides of a comparison to have compatible types.
            if (a is string || b is string)
            {
                return string.CompareOrdinal(a.ToString(), b.ToString());
            }

            if (a is IConvertible && b is IConvertible && !(a is DateTime) && !(a is bool))
            {
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            }

            return ((IComparable)a).CompareTo(b);
        }
    }
}
