namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// Gender defines the gender of a person.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// None is 0, so an unset or default Gender reads as None.
        /// </summary>
        None = 0,
        Man = 1,
        Woman = 2
    }
}
