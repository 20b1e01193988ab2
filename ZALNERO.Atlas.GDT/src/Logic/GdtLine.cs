/*
 * Splits one GDT record line into a three-digit length, a four-character field code and the
 * content, then checks it against ValidationRules; the second constructor builds such a line from
 * a code and content. A null line, one shorter than seven characters or one whose first three
 * characters are not a number keeps only Line: Code and Content stay null, Length 0 and IsValid
 * false.
 */
namespace ZALNERO.Atlas.GDT.Logic
{
    public class GdtLine
    {
        public GdtLine(string line)
        {
            Line = line;

            if (line == null)
            {
                return;
            }

            if (line.Length < 7)
            {
                return;
            }

            int length;
            if (!int.TryParse(line.Substring(0, 3), out length))
            {
                return;
            }

            Length = length;
            Code = line.Substring(3, 4);
            Content = line.Substring(7);
            // The length field counts the CR LF that splitting removed: "01380006311" has 11
            // characters, and 11 + 2 = 13 matches its prefix.
            bool validLength = length == line.Length + 2;
            IsValid = ValidationRules.HasValidLength(Code, Content.Length) &&
                         ValidationRules.HasValidType(Code, Content) &&
                         validLength;
        }

        /// <summary>
        /// Length is content length plus 9 (three length digits, four code characters, CR LF); null
        /// content gives a length of 0, and a null code or one not exactly four characters becomes
        /// "0000".
        /// </summary>
        public GdtLine(string fieldCode, string content)
            : this(string.Format("{0}{1}{2}", (content?.Length + 9 ?? 0).ToZeroPaddedString(3),
                                         ((fieldCode ?? "0000").Length == 4) ? fieldCode : "0000",
                                         content))
        { }

        public string Line { get; private set; }

        public int Length { get; private set; }

        public string Code { get; private set; }

        public string Content { get; private set; }

        public bool IsValid { get; private set; }

        /// <summary>
        /// Rebuilds the text from the parsed fields rather than from Line and appends CR LF; for a
        /// line that failed to parse this yields only "000" and CR LF.
        /// </summary>
        public string GetFormattedString()
        {
            return string.Format("{0}{1}{2}", Length.ToZeroPaddedString(3),
                                              Code ?? "",
                                              Content + "\r\n");
        }
    }
}
