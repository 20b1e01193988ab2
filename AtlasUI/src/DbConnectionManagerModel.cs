/*
 * Backs the lost-connection dialog. ShowDialog disables the main window and shows a Yes/No query
 * message, closing the main window when the result is Cancel. ExitCommand re-enables the window
 * and closes that same dialog. The dialog is kept in a field; without one (no main window when
 * ShowDialog ran) ExitCommand has nothing to undo.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELDAVEX.Common.UI;
using SELDAVEX.Common.UI.Contracts;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Log;
using SELDAVEX.Common.UI.Commands;

namespace ZALNERO.Atlas.UI
{
   /// <summary>
   /// Model for Reconnecting window.
   /// </summary>
   public class DbConnectionManagerModel : DependencyObject
   {
      private readonly ILog log;
      private IMessageDialog messageDialog;

      /// <summary>
      /// Message to display.
      /// </summary>
      public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(DbConnectionManagerModel),new PropertyMetadata(null));

      public string Message
      {
         get { return (string)GetValue(MessageProperty); }
         set { SetValue(MessageProperty, value); }
      }

      /// <summary>
      /// The connect button Visibility property.
      /// </summary>

      public static readonly DependencyProperty ConnectButtonVisibilityProperty = 
         DependencyProperty.Register("ConnectButtonVisibility", typeof(Visibility),
            typeof(DbConnectionManagerModel),new PropertyMetadata(Visibility.Visible));

      /// <summary>
      /// Execute to exit from the reconnect UI.
      /// </summary>
      public ICommand ExitCommand { get; private set; }

      /// <summary>
      /// Execute to shows the the reconnect UI.
      /// </summary>
      public ICommand ShowDialog { get; private set; }

      /// <summary>
      /// Constructor to configure the message and the commands of the model.
      /// </summary>
      public DbConnectionManagerModel()
      {
         log = LogManager.GetLog();
         Message = AtlasUI.Localization.Resources.DbConnectionManagerModel_Info_DbConnectionLost;
         ShowDialog = new DelegateCommand(ShowDialogCommandImplementation);
         ExitCommand = new DelegateCommand(ExitCommandImplementation);
         log.Verbose(" Database Connection lost: Connection manager initiated.");
      }
      /// <summary>
      /// Controls reconnected UI life time and  Application termination.
      /// </summary>
      /// <param name="obj">Argument is unused</param>
      private void ShowDialogCommandImplementation(object obj)
      {

         // With no main window there is nothing to lock, so no dialog is shown and messageDialog
         // is not assigned.
         if (Application.Current.MainWindow == null)
            return;

         MessageBoxResult messageResult;

         // A main window taller than 300 or wider than 500 gets the overload with a null
         // ContentControl and Cancel as the last argument; a smaller window gets the overload
         // without it and None.
         if (Application.Current.MainWindow.Height > 300 || Application.Current.MainWindow.Width > 500)
         {
            Application.Current.MainWindow.IsEnabled = false;
            messageDialog = MessageDialog.GetDialog((ContentControl)null,AtlasUI.Localization.Resources.DbConnectionManagerModel_Info_DbConnectionLost,
               AtlasUI.Localization.Resources.DbConnectionManagerModel_InfoHeader_DatabaseConnection,SELDAVEX.Common.UI.Resources.DialogButtons.YesNo, SELDAVEX.Common.UI.Resources.DialogIcon.Query, MessageBoxResult.Cancel);
            messageResult = messageDialog.Show();
         }
         else
         {
            Application.Current.MainWindow.IsEnabled = false;
            messageDialog = MessageDialog.GetDialog(AtlasUI.Localization.Resources.DbConnectionManagerModel_Info_DbConnectionLost,
               AtlasUI.Localization.Resources.DbConnectionManagerModel_InfoHeader_DatabaseConnection,
               SELDAVEX.Common.UI.Resources.DialogButtons.YesNo, SELDAVEX.Common.UI.Resources.DialogIcon.Query, MessageBoxResult.None); 
            messageResult = messageDialog.Show();
         }

         // Any result other than Cancel returns with the main window still disabled; only
         // ExitCommand enables it again.
         if (messageResult != MessageBoxResult.Cancel)
            return;

         Application.Current.MainWindow.Close();
      }



      /// <summary>
      /// Controls Reconnected UI.
      /// </summary> 
      /// <param name="obj">Argument is unused</param>
      private void ExitCommandImplementation(object obj)
      {
         // Re-enables the main window before closing the stored dialog, undoing the lock set in
         // ShowDialogCommandImplementation; with no dialog shown nothing was locked.
         if (messageDialog == null)
            return;

         Application.Current.MainWindow.IsEnabled = true;

         messageDialog.Close();
      }
   }
}
