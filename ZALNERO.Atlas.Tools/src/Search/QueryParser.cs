/*
 * Reads a search text into criteria. A word or quoted text on its own is a value searched in the
 * default fields; Field=value, Field>=value and Field<=value (with or without spaces around the
 * operator) give a field criterion followed by its value criterion. Field names pass through
 * QueryBuilder.FieldStrings, so "firstname" reads as "FirstName".
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ZALNERO.Atlas.Tools.Search
{
    public class Criteria
    {
        public Criteria(string text, bool isValue, string operation = null)
        {
            Text = text;
            IsValue = isValue;
            Operation = operation;
        }

        /// <summary>The field's name, or the value.</summary>
        public string Text { get; set; }

        public bool IsValue { get; }

        /// <summary>"=", "&gt;=" or "&lt;=" on a field criterion; null on a value.</summary>
        public string Operation { get; }
    }

    public class QueryParser
    {
        private static readonly Regex Tokens = new Regex("\"(?<text>[^\"]*)\"|(?<op>>=|<=|=)|(?<text>[^\\s\"=<>]+)");

        /// <summary>
        /// With auto suggestion on (a minimum length above 0), a patient search drops the free
        /// values shorter than that length. A misplaced operator throws FormatException.
        /// </summary>
        public List<Criteria> GetCriteria(string text, int autoSuggestion, bool patientSearch)
        {
            var tokens = new List<Match>();
            foreach (Match match in Tokens.Matches(text ?? string.Empty))
            {
                tokens.Add(match);
            }

            var criteria = new List<Criteria>();
            for (var i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].Groups["op"].Success)
                {
                    throw new FormatException("An operator needs a field before it.");
                }

                var word = tokens[i].Groups["text"].Value;
                if (i + 1 < tokens.Count && tokens[i + 1].Groups["op"].Success)
                {
                    if (i + 2 >= tokens.Count || tokens[i + 2].Groups["op"].Success)
                    {
                        throw new FormatException("An operator needs a value after it.");
                    }

                    var field = QueryBuilder.FieldStrings == null ? word : QueryBuilder.FieldStrings(word);
                    criteria.Add(new Criteria(field, false, tokens[i + 1].Value));
                    criteria.Add(new Criteria(tokens[i + 2].Groups["text"].Value, true));
                    i += 2;
                    continue;
                }

                if (!(patientSearch && autoSuggestion > 0 && word.Length < autoSuggestion))
                {
                    criteria.Add(new Criteria(word, true));
                }
            }

            return criteria;
        }
    }
}
