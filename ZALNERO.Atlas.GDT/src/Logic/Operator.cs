namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// Operator defines the different operators used to describe relationships.
    /// </summary>
    public enum Operator
    {
        /// <summary>
        /// LEQ is 0, so an unset or default Operator reads as LEQ, not EQ.
        /// </summary>
        LEQ = 0,
        EQ = 1
    }
}
