using System.Windows.Controls;
using System.Windows.Input;

namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// A class that extends the context menu functionality.
    /// </summary>
    public class CustomContextMenu : ContextMenu
    {
        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
