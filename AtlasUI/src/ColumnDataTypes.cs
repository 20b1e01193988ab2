namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// Enumeration type used to determine the type of a given data column
    /// </summary>
    public enum ColumnDataTypes
    {
        DataTypeString = 0,
        /// <summary>
        /// Values run on from 0: DateTime is 1, through CountryId at 5.
        /// </summary>
        DataTypeDateTime,
        DataTypeNullableBool,
        DataTypeBool,
        DataTypeGender,
        DataTypeCountryId
    }
}
