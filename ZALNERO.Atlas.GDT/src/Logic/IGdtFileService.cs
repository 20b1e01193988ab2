namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// Interface definition for gdt services.
    /// </summary>
    internal interface IGdtFileService
    {
        /// <summary>
        /// Reads the file from the file system.
        /// </summary>
        /// <returns>Returns a GdtParser object.</returns>
        GdtParser ReadGdtFile();

        /// <summary>
        /// Removes the file from the file system.
        /// </summary>
        void RemoveGdtFile();
    }
}
