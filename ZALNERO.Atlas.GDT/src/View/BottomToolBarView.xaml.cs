/*
 * Code-behind that only loads the tool bar's XAML.
 */
namespace ZALNERO.Atlas.GDT.View
{
    public partial class BottomToolBarView
    {
        public BottomToolBarView()
        {
            InitializeComponent();
        }
    }
}
