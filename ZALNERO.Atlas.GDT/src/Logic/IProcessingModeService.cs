using System.ComponentModel;

namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// Interface for the processing state of gdt communication.
    /// </summary>
    public interface IProcessingModeService : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value showing whether gdt communication is active.
        /// </summary>
        bool IsProcessing { get; set; }
    }
}
