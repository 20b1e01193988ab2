namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// ValueType defines the different types of values a gdt field can have.
    /// </summary>
    public enum ValueType
    {
        /// <summary>
        /// String is 0, so a field whose type is never set is treated as String.
        /// </summary>
        String = 0,
        Date = 1,
        Time = 2,
        Integer = 3,
        Float = 4,
        InsuranceStatus = 5,
        Gender = 6
    }
}
