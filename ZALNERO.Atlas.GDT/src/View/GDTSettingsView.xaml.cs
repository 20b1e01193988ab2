using ZALNERO.Atlas.GDT.Model;
using ZALNERO.Atlas.MVVM;

namespace ZALNERO.Atlas.GDT.View
{
    /// <summary>
    /// Shows and edits the settings model that the program registered.
    /// </summary>
    public partial class GDTSettingsView
    {
        public GDTSettingsView()
        {
            InitializeComponent();
            DataContext = IoCBuilder.GetInstance<IGdtSettingsModel>();
        }
    }
}
