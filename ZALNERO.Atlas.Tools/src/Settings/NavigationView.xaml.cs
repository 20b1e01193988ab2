/*
 * Code-behind for a XAML view; its constructor only loads the markup.
 */
using System.Windows.Controls;

namespace ZALNERO.Atlas.Tools.Settings
{
    public partial class NavigationView
    {
        #region Public Properties and Events
        public NavigationView()
        {
            InitializeComponent();
        }

     
        #endregion
    }
}
