/*
 * Reads and deletes the single GDT file given at construction, showing a message box instead of
 * throwing when something fails. ReadGdtFile passes ReadFile to Retry.Do with a configured timeout
 * and then parses the text with GdtParser; it returns null if either stage throws. RemoveGdtFile
 * resets the attributes and deletes the file, also through Retry.Do. A null result therefore means
 * the user has already been shown the error.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using ZALNERO.Atlas.Tools;
using GDT.Localization;

namespace ZALNERO.Atlas.GDT.Logic
{
    internal class GdtFileService : IGdtFileService
    {
        private readonly FileInfo fileInfo;

        public GdtFileService(FileInfo fileInfo)
        {
            this.fileInfo = fileInfo;
        }

        public GdtParser ReadGdtFile()
        {
            string gdtfile;
            try
            {
                // ReadFile opens the file itself, so every call Retry.Do makes starts a fresh
                // read.
                gdtfile = Retry.Do(ReadFile, Properties.Settings.Default.ImportFileRetryTimeout, 30);
            }
            catch
            {
                MessageBox.Show(Resources.FileHandler_Info_ErrorReadingFile + " (" + fileInfo.FullName + ").",
                    Resources.FileHandler_InfoHeader_Error, MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }

            try
            {
                // Parse errors have their own catch; both kinds of failure show the same text and
                // differ only in the icon.
                return new GdtParser(gdtfile);
            }
            catch
            {
                MessageBox.Show(Resources.FileHandler_Info_ErrorReadingFile + " (" + fileInfo.FullName + ").",
                    Resources.FileHandler_InfoHeader_Error, MessageBoxButton.OK, MessageBoxImage.Information);
                return null;
            }
        }


        public void RemoveGdtFile()
        {
            try
            {
                Retry.Do(() =>
                         {
                             // Attributes are reset to Normal first because File.Delete throws on
                             // a read-only file.
                             fileInfo.Attributes = FileAttributes.Normal;
                             File.Delete(fileInfo.FullName);
                         },
                         TimeSpan.FromSeconds(2), 30);
            }
            catch
            {
                MessageBox.Show("Error deleting file (" + fileInfo.FullName + ").", Resources.FileHandler_InfoHeader_Error, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private string ReadFile()
        {
            var builder = new StringBuilder();
            // FileShare.ReadWrite lets the open succeed even while another process still has the
            // file open for writing.
            using (var fsSource = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Encoding.Default depends on the platform; on .NET Framework it is the system
                // ANSI code page.
                using (var streamReader = new StreamReader(fsSource, Encoding.Default))
                {
                    builder.Append(streamReader.ReadToEnd());
                }

                fsSource.Close();
            }

            return builder.ToString();
        }
    }

}
