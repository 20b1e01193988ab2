namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// Enum class determining whether only the grid or the combined the patient list open test view are shown.
    /// </summary>
    public enum ViewMode
    {
        /// <summary>
        /// Only the grid view is shown.
        /// </summary>
      GridView,

        /// <summary>
        /// The grid view and the open test view are shown in combination.
        /// </summary>
        CombinedView,

        ExtendedView = GridView
    }
}
