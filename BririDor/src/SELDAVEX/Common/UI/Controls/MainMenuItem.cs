using System.Windows.Controls;

namespace SELDAVEX.Common.UI.Controls
{
    /// <summary>
    /// An entry of a menu tree; its sub entries go in Items.
    /// </summary>
    public class MainMenuItem : TreeViewItem
    {
    }
}
