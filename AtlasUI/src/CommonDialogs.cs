using System.Globalization;
using System.Windows;
using AtlasUI.Localization;
using SELDAVEX.Common.UI;
using SELDAVEX.Common.UI.Resources;

namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// Controls common dialogs to be displayed on the UI.
    /// </summary>
    public static class CommonDialogs
    {
        /// <summary>
        /// Shows the Has unsaved data confirm.
        /// </summary>
        /// <param name="applist">String containing the list of applications that have unsaved data.</param>
        public static void ShowHasUnsavedDataConfirm(string applist)
        {
            MessageDialog.Show(
                string.Format(CultureInfo.InvariantCulture,
                Resources.CommonDialogs_InfoFormat_UnsavedDataExist,
                applist),
                Resources.CommonDialogs_InfoHeader_UnsavedData,
                DialogButtons.OK,
                DialogIcon.Warning);
        }

        /// <summary>
        /// Shows the dialog window about unsaved data when user is trying to change the patient.
        /// </summary>
        /// <param name="applist">String containing the list of applications that have unsaved data.</param>
        /// <returns>User message</returns>
        public static MessageBoxResult ShowHasUnsavedDataChangePatientYesNo(string applist)
        {
            return MessageDialog.Show(
                string.Format(CultureInfo.InvariantCulture, 
                Resources.CommonDialogs_InfoFormat_UnsavedDataExistsChangePatient,
                applist),
                Resources.CommonDialogs_InfoHeader_UnsavedData,
                DialogButtons.YesNo,
                DialogIcon.Question);
        }

        /// <summary>
        /// Shows the dialog window that indicates that another app has locked the patient.
        /// </summary>
        /// <param name="applist">String containing the list of applications that have unsaved data.</param>
        public static MessageBoxResult ShowApplicationHasLockedPatient(string applist)
        {
            return MessageDialog.Show(
                string.Format(CultureInfo.InvariantCulture, 
                Resources.CommonDialogs_InfoFormat_ApplicationHasLockedThePatient,
                applist),
                Resources.CommonDialogs_InfoHeader_Locked,
                DialogButtons.OK,
                DialogIcon.Warning);
        }

        /// <summary>
        /// Shows the dialog window for logging out.
        /// </summary>
        /// <param name="applist">String containing the list of applications that have unsaved data.</param>
        /// <returns>User message</returns>
        public static MessageBoxResult ShowHasUnsavedDataLogOutYesNo(string applist)
        {
            return ShowHasUnsavedDataYesNo(
                string.Format(CultureInfo.InvariantCulture, 
                           Resources.CommonDialogs_InfoFormat_UnsavedDataExistsLogOut,
                           applist));
        }

        /// <summary>
        /// Shows the dialog window that asks the user if they really want to discard the unsaved changes.
        /// </summary>
        /// <returns>User message</returns>
        public static MessageBoxResult ShowHasUnsavedDataDiscardChangesYesNo()
        {
            return ShowHasUnsavedDataYesNo(Resources.CommonDialogs_Info_DiscardUnsavedChangesQuestion);
        }

        private static MessageBoxResult ShowHasUnsavedDataYesNo(string message)
        {
            return MessageDialog.Show(message,
                Resources.CommonDialogs_InfoHeader_UnsavedData,
                DialogButtons.YesNo,
                DialogIcon.Information);
        }
    }
}
