using System.Windows;
using System.Windows.Controls;

namespace SELDAVEX.Common.UI.Contracts
{
    /// <summary>
    /// A dialog that is shown modally and tells which button closed it.
    /// </summary>
    public interface IMessageDialog
    {
        MessageBoxResult Result { get; }

        MessageBoxResult Show();

        void Close();

        void Update(string message);

        void Update(object content);
    }

    /// <summary>
    /// Where a dialog is shown: its parent, or null for no owner.
    /// </summary>
    public interface IDialogHost
    {
        ContentControl Parent { get; }
    }
}
