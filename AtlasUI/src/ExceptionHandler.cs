/*
 * Turns failures into error dialogs for the user. HandleException returns true after showing
 * DbConnectionHandler for data-service failures and InvalidOperationException, and returns false
 * for anything else. HandleNoConnection picks a localized message from the ConnectionError value,
 * shows it in an error dialog, and then ends the process with exit code 1. The Service and
 * DataContext dialogs go through MutexExtension.ExecuteSingle, each with its own fixed GUID.
 */
using SELDAVEX.Common.UI;
using SELDAVEX.Common.UI.Extensions;
using SELDAVEX.Common.UI.Resources;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Log;
using System;
using System.Data.Services.Client;
using System.Diagnostics;
using System.Windows;

namespace ZALNERO.Atlas.UI
{
    public static class ExceptionHandler
    {
        #region Public Methods

        /// <summary>
        /// The return value tells the caller whether the exception was dealt with here. A false
        /// result means nothing was shown and the caller must still handle it. The check uses `is`,
        /// so subclasses also match; for example, ObjectDisposedException derives from
        /// InvalidOperationException and returns true.
        /// </summary>
        public static bool HandleException(Exception e)
        {
            if (e is DataServiceRequestException || e is DataServiceQueryException || e is InvalidOperationException)
            {
                DbConnectionHandler.Show();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles exception when application is unable to establish connection
        /// and exits the application.
        /// </summary>
        /// <param name="error">Connection error in application.</param>
        public static void HandleNoConnection(ConnectionError error)
        {
            // Each case only chooses and shows a message. No case returns, so every path reaches
            // the process exit at the end.
            switch (error)
            {
                case ConnectionError.Service:
                    // This GUID is passed with the dialog action to MutexExtension.ExecuteSingle.
                    // It differs from the DataContext case's GUID, so the two cases never share an
                    // id.
                    Guid serviceMutexId = Guid.Parse("{334016D7-03AB-4ED4-AE5F-5C834988F5D8}");
                    MutexExtension.ExecuteSingle(new Action(() =>
                    {
                        MessageDialog.Show(null, AtlasUI.Localization.Resources.ExceptionHandler_Info_UnableToConnectService, AtlasUI.Localization.Resources.ExceptionHandler_InfoHeader_ConnectionError, DialogButtons.OK, DialogIcon.Error, MessageBoxResult.None);
                    }), serviceMutexId);
                    break;
                case ConnectionError.DataContext:
                    Guid dataContextMutexId = Guid.Parse("{85138661-1693-4240-812D-84DEAB1216BF}");
                    MutexExtension.ExecuteSingle(new Action(() =>
                    {
                        MessageDialog.Show(null, AtlasUI.Localization.Resources.ExceptionHandler_Info_UnableToConnectDatabase, AtlasUI.Localization.Resources.ExceptionHandler_InfoHeader_ConnectionError, DialogButtons.OK, DialogIcon.Error, MessageBoxResult.None);
                    }), dataContextMutexId);
                    break;
                case ConnectionError.Uninstalled:
                    // The text is the common "unable to connect" prefix, a space, and then the
                    // specific reason. The AlreadyRunning, Disabled and License cases build their
                    // text the same way.
                    MessageDialog.Show(null, $"{AtlasUI.Localization.Resources.ExceptionHandler_Info_UnableToConnectApplication} {AtlasUI.Localization.Resources.ExceptionHandler_Info_AppIsNotInstalled}", AtlasUI.Localization.Resources.ExceptionHandler_InfoHeader_ConnectionError, DialogButtons.OK, DialogIcon.Error, MessageBoxResult.None);
                    break;
                case ConnectionError.AlreadyRunning:
                    MessageDialog.Show(null, $"{AtlasUI.Localization.Resources.ExceptionHandler_Info_UnableToConnectApplication} {AtlasUI.Localization.Resources.ExceptionHandler_Info_AppAlreadyRunning}", AtlasUI.Localization.Resources.ExceptionHandler_InfoHeader_ConnectionError, DialogButtons.OK, DialogIcon.Error, MessageBoxResult.None);
                    break;
                case ConnectionError.Disabled:
                    MessageDialog.Show(null, $"{AtlasUI.Localization.Resources.ExceptionHandler_Info_UnableToConnectApplication} {AtlasUI.Localization.Resources.ExceptionHandler_Info_AppDisabled}", AtlasUI.Localization.Resources.ExceptionHandler_InfoHeader_ConnectionError, DialogButtons.OK, DialogIcon.Error, MessageBoxResult.None);
                    break;
                case ConnectionError.License:
                    MessageDialog.Show(null, $"{AtlasUI.Localization.Resources.ExceptionHandler_Info_UnableToConnectApplication} {AtlasUI.Localization.Resources.ExceptionHandler_Info_LicenseMissingOrExpired}", AtlasUI.Localization.Resources.ExceptionHandler_InfoHeader_ConnectionError, DialogButtons.OK, DialogIcon.Error, MessageBoxResult.None);
                    break;
                // This case catches any value not listed above, including integers cast to
                // ConnectionError. It shows the general message and pauses in the debugger only
                // when one is attached.
                default:
                    MessageDialog.Show(null, AtlasUI.Localization.Resources.ExceptionHandler_Info_GeneralConnectionError, AtlasUI.Localization.Resources.ExceptionHandler_InfoHeader_ConnectionError, DialogButtons.OK, DialogIcon.Error, MessageBoxResult.None);
                    if (Debugger.IsAttached)
                        Debugger.Break();
                    break;
            }

            // The exit runs after whichever branch ran, with code 1 in every case, so no code
            // after a call to this method runs.
            Environment.Exit(1);
        }

        #endregion // Public Methods
    }
}
