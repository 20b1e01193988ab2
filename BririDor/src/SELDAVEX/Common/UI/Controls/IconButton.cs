using System.Windows.Controls;

namespace SELDAVEX.Common.UI.Controls
{
    /// <summary>
    /// A button of a tool bar or search box.
    /// </summary>
    public class IconButton : Button
    {
    }
}
