/*
 * Code-behind whose constructor only loads this view's XAML markup.
 */
using System.Windows.Controls;


namespace ZALNERO.Atlas.Tools.Settings
{
    public partial class NavigationViewSettings
    {
        public NavigationViewSettings()
        {
            InitializeComponent();
        }


    }
}
