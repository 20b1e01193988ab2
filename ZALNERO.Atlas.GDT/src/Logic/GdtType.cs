namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// GdtType defines the different kinds of gdt sets.
    /// </summary>
    public enum GdtType
    {
        /// <summary>
        /// The values are explicit numbers, so renumbering breaks any code that stores or compares
        /// them as integers.
        /// </summary>
        RequestData = 6300,
        TransferData = 6301,
        RequestMeasurement = 6302,
        TransferMeasurementData = 6310,
        ShowMeasurement = 6311,
    }
}
