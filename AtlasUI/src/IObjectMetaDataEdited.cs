using System;

namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// An interface for the objects being able to provide meta data class.
    /// </summary>
    public interface IObjectMetaDataEdited
    {
        /// <summary>
        /// Occurs when data object is edited.
        /// </summary>
        event DataEditedHandler DataEdited;

        /// <summary>
        /// Invokes the DataEdited event when the data is edited.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="propertyName">The property name.</param>
        /// <param name="newValue">The new value.</param>
        void DataEditedInvoke(object sender, string propertyName, object newValue);

        /// <summary>
        /// Function to validate the newly created property of an object (that can be edited) based on its metadata.
        /// </summary>
        Func<PropertyValue, string> Validate { get; set; }
    }
}
