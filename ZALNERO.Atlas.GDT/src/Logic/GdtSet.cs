/*
 * Holds the lines of one GDT record in their original order, plus an index from field code to its
 * lines that both AddGdtLine overloads keep in step. GetContent, GetLine and GetLines pick fields
 * by code, IsValid checks the record shape, and GetGdtString writes the record back out, inserting
 * a length line first if none exists. Lines without a parsed code stay in the ordered list but are
 * left out of the index.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZALNERO.Atlas.GDT.Logic
{
    public class GdtSet
    {
        private readonly IList<GdtLine> gdtLines;
        private readonly Dictionary<string, IList<GdtLine>> gdtCodeToLines;

        public GdtSet()
        {
            gdtLines = new List<GdtLine>();
            gdtCodeToLines = new Dictionary<string, IList<GdtLine>>();
        }

        public IReadOnlyDictionary<string, IList<GdtLine>> GdtCodeToLines
        {
            get { return gdtCodeToLines; }
        }

        public IEnumerable<GdtLine> GdtLines
        {
            get { return gdtLines; }
        }

        public bool IsValid()
        {
            if (gdtLines.Count == 0)
            {
                return false;
            }

            // The record-type line must come first and occur exactly once, and every line must
            // pass its own checks.
            if (!GdtCode.GdtType.Equals(GdtLines.First().Code))
            {
                return false;
            }

            if (!GdtCodeToLines.ContainsKey(GdtCode.GdtType))
            {
                return false;
            }

            if (GdtCodeToLines[GdtCode.GdtType].Count != 1)
            {
                return false;
            }

            if (gdtLines.Any(gdtLine => !gdtLine.IsValid))
            {
                return false;
            }

            return true;
        }

        public void AddGdtLine(GdtLine gdtLine)
        {
            gdtLines.Add(gdtLine);
            // A line that failed to parse has a null Code, which cannot be a dictionary key, so it
            // is kept only in the ordered list.
            if (gdtLine.Code == null)
            {
                return;
            }

            if (!GdtCodeToLines.ContainsKey(gdtLine.Code))
            {
                gdtCodeToLines.Add(gdtLine.Code, new List<GdtLine>());
            }

            GdtCodeToLines[gdtLine.Code].Add(gdtLine);
        }

        public void AddGdtLine(string fieldCode, string content)
        {
            // Builds the text the same way as GdtLine's two-argument constructor: content "ABC"
            // with code "3101" gives 3 + 9 = 12 and the line "0123101ABC"; fieldCode must be four
            // characters for the stored Code to equal it.
            var length = content.Length + 9;
            var gdtLine = new GdtLine(string.Format("{0}{1}{2}", length.ToZeroPaddedString(3), fieldCode, content));
            gdtLines.Add(gdtLine);
            if (!GdtCodeToLines.ContainsKey(gdtLine.Code))
            {
                gdtCodeToLines.Add(gdtLine.Code, new List<GdtLine>());
            }

            GdtCodeToLines[gdtLine.Code].Add(gdtLine);
        }

        public string GetContent(string fieldCode)
        {
            if (!GdtCodeToLines.ContainsKey(fieldCode))
            {
                return null;
            }

            // When a code repeats, only the first line's content is returned; a listed code always
            // has at least one line, because a list is created only when a line is added.
            return GdtCodeToLines[fieldCode].First()?.Content;
        }

        public GdtLine GetLine(string fieldCode)
        {
            return !GdtCodeToLines.ContainsKey(fieldCode) ? null : GdtCodeToLines[fieldCode].First();
        }

        public IEnumerable<GdtLine> GetLines(string fieldCode)
        {
            // Returns null rather than an empty sequence when the code is absent.
            return !GdtCodeToLines.ContainsKey(fieldCode) ? null : GdtCodeToLines[fieldCode];
        }

        public string GetGdtString()
        {
            // The length line is added at most once; a later call finds it and writes the value it
            // already holds, even if lines were added since.
            if (!GdtCodeToLines.ContainsKey(GdtCode.LengthOfFile))
            {
                // Adds 14, the length of the new line itself (3 length digits, 4 code characters,
                // 5 digits, CR LF), to the sum of all line lengths; lines totalling 120 give
                // "00134".
                var len =
                    (GdtLines.Sum(x => x.Length) + 14)
                        .ToZeroPaddedString(5);
                var gdtLine = new GdtLine(GdtCode.LengthOfFile, len);
                // Inserted at index 1, right after the record-type line, so the set must already
                // hold at least one line.
                gdtLines.Insert(1, gdtLine);
                gdtCodeToLines.Add(gdtLine.Code, new List<GdtLine> { gdtLine });
            }

            var builder = new System.Text.StringBuilder();
            foreach (var gdtLine in GdtLines)
            {
                builder.Append(gdtLine.GetFormattedString());
            }

            return builder.ToString();
        }
    }
}
