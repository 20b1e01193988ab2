namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// AsciiEncoding defines different byte encodings.
    /// </summary>
    public enum AsciiEncoding
    {
        /// <summary>
        /// The members start at 1, so default(AsciiEncoding), which is 0, matches no named member.
        /// </summary>
        Bit7 = 1,
        IBMStandardCp437 = 2,
        Cp1252 = 3
    }
}
