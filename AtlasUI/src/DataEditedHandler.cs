namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// A delegate type for handling changes in the values of a data entity.
    /// </summary>
    /// <param name="sender">The object that raised the change.</param>
    /// <param name="propertyName">The name of the property whose value has been changed.</param>
    /// <param name="newValue">The new value of the entity.</param>
    public delegate void DataEditedHandler(object sender, string propertyName, object newValue);
}
