/*
 * Splits GDT text into lines and groups them into GdtSet records, while also keeping a flat list
 * of every line. Each line coded GdtType except the first closes the set built so far, so any
 * lines before the first type line join the first set. Null or empty input leaves both properties
 * null.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZALNERO.Atlas.GDT.Logic
{
    public class GdtParser
    {
        public GdtParser(string gdtfile)
        {
            ParseGdt(gdtfile);
        }

        public IEnumerable<GdtSet> GdtSets { get; private set; }

        public IEnumerable<GdtLine> GdtLines { get; private set; }

        public void ParseGdt(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return;
            }

            var sets = new List<GdtSet>();
            var gdtLines = new List<GdtLine>();
            var set = new GdtSet();
            var isNotFirstType = false;
            foreach (
                var gdtLineString in
                    str.Split(new[] { '\r', '\n' }).Where(line => !string.IsNullOrWhiteSpace(line)))
            {
                var gdtLine = new GdtLine(gdtLineString);
                gdtLines.Add(gdtLine);
                if (gdtLine.Code == GdtCode.GdtType)
                {
                    if (isNotFirstType)
                    {
                        sets.Add(set);
                        set = new GdtSet();
                    }

                    isNotFirstType = true;
                }

                set.AddGdtLine(gdtLine);
            }

            // The last set is added even when empty, so any non-empty input yields at least one
            // set.
            sets.Add(set);

            GdtSets = sets;
            GdtLines = gdtLines;
        }
    }
}
