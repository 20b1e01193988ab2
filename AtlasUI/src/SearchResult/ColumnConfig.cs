/*
 * Keeps the ordered column list and view mode of a search result list and stores them as settings
 * text. LoadColumnConfigFromSetting parses the saved text into Columns. It passes them through
 * SyncronizeColumnConfigurationWithSettings, which returns a new ColumnConfig matching a
 * comma-separated property list. It then hooks that returned instance so that column moves and
 * width or visibility changes call SaveToSettings, and loads ViewMode last. PropertyChanged
 * notifications from the Columns collection are raised again from this object, keeping the
 * original sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using SELDAVEX.Common.UI;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.UI.SearchResult
{
    public class ColumnConfig : INotifyPropertyChanged
    {
        private ViewMode viewMode;

        private TruelyObservableCollection<Column> columns;

        public event PropertyChangedEventHandler PropertyChanged;

        public ViewMode ViewMode
        {
            get => viewMode;
            set
            {

                viewMode = value;
                // Raised on every assignment, even when the value is unchanged.
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// The changes of the collection held here are forwarded, of a replaced one no longer.
        /// </summary>
        public TruelyObservableCollection<Column> Columns
        {
            get => columns;
            set
            {
                // Unhooks the old collection before replacing it, so a discarded collection stops
                // raising notifications through this object.
                if (columns != null) columns.PropertyChanged -= OnColumnsPropertyChanged;
                columns = value;
                if (columns != null) columns.PropertyChanged += OnColumnsPropertyChanged;
            }
        }

        public ColumnConfig()
        {
            // Goes through the Columns setter so the new collection is hooked at once.
            Columns = new TruelyObservableCollection<Column>();
        }

        private void OnColumnsPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            OnColumnPropertyChanged(sender, args.PropertyName);
        }

        /// <summary>
        /// T is used as each column's source type and to build the header labels. With a null
        /// helper or no saved setting, the columns come only from the property list read during
        /// synchronization.
        /// </summary>
        public static ColumnConfig LoadColumnConfigFromSetting<T>(ISettingsHelper settingsHelper,
            string settingName, SettingScope settingScope, string defaultPropertiesSettingName, string viewModeSettingName,
            string widthSettingName)
        {

            var columnConfig = new ColumnConfig();
            if (settingsHelper != null && settingsHelper.Exists(settingName, settingScope))
            {
                var savedColumns = settingsHelper.GetSetting<string>(settingName, settingScope);
                if (!string.IsNullOrEmpty(savedColumns))
                {
                    columnConfig = new ColumnConfig();
                    // Each column is one line of '|'-separated fields,
                    // DataField|SourceObjectType|Width|IsVisible, as written by SaveToSettings.
                    // Every non-empty line needs at least four fields. The second field is not
                    // read back, because the type comes from T.
                    var  columnsArray = savedColumns.Split('\n');
                    foreach (var columnData in columnsArray)
                    {
                        if (!string.IsNullOrEmpty(columnData))
                        {
                            var columnProperties = columnData.Split('|');
                            // If the width text does not parse as an integer, width stays 0.
                            int.TryParse(columnProperties[2], NumberStyles.Integer, CultureInfo.InvariantCulture,
                                out int width);
                            // Visibility is true only when the fourth field, lower-cased, is
                            // exactly "true", so the "True" written by SaveToSettings matches.
                            var column = new Column(typeof(T), columnProperties[0])
                            {
                                Width = width,
                                IsVisible = columnProperties[3].ToLowerInvariant().Equals("true")
                            };
                            columnConfig.Columns.Add(column);
                        }

                    }
                }
            }
            // load primary properties
            

            columnConfig = SyncronizeColumnConfigurationWithSettings<T>(columnConfig, settingsHelper, defaultPropertiesSettingName, defaultPropertiesSettingName ==  "PrimaryPropertiesOnPatient" ? SettingScope.Application: SettingScope.User);
            // The synchronization above uses Application scope only for
            // "PrimaryPropertiesOnPatient" and User scope otherwise. It returns a new instance, so
            // handlers are attached here, after it. Attaching them earlier would hook a discarded
            // object, and the removals and additions done during synchronization do not trigger
            // saves.
            SignUpToCollectionChanged(columnConfig, settingsHelper, settingName, settingScope);
            SignUpToProperyChangedOnColumns(columnConfig, settingsHelper, settingName, settingScope);
            LoadViewModeAndWidth(columnConfig, settingsHelper, viewModeSettingName, widthSettingName);
            return columnConfig;

        }

        private static void LoadViewModeAndWidth(ColumnConfig columnConfig, ISettingsHelper settingsHelper, string viewModeSettingName, string widthSettingName)
        {
            // Reads the view mode from the User-scope setting through UITools, with CombinedView
            // as the default, and targets the ViewMode property by name.
            UITools.LoadAutoSavingProperty<ViewMode>(columnConfig, settingsHelper, viewModeSettingName, SettingScope.User, ViewMode.CombinedView, nameof(ColumnConfig.ViewMode));

        }

        public void SaveToSettings(ISettingsHelper settingsHelper, string settingName, SettingScope settingScope)
        {
            // Every column ends with '\n', which leaves a trailing empty entry that the loader
            // skips. For example, a visible column "Patient.LastName" of width 120 gives
            // "Patient.LastName|<type text>|120|True\n".
            var data = Columns.Aggregate("", (current, column) => 
                current + column.DataField+"|" + column.SourceObjectType + "|" +  column.Width + "|" + column.IsVisible+"\n");
            // With a null helper, nothing is written.
            settingsHelper?.SetSetting(this, settingName, settingScope, data);
        }

        /// <summary>
        /// settingName here names the comma-separated property list, not the saved column text.
        /// </summary>
        public static ColumnConfig SyncronizeColumnConfigurationWithSettings<T>(ColumnConfig loadedConfig, ISettingsHelper settingsHelper, string settingName, SettingScope settingScope)
        {
            // A missing setting, or no settings helper, is treated as an empty list.
            string primaryProperties = settingsHelper?.GetSetting<string>(settingName, settingScope) ?? string.Empty;
            return SyncronizeColumnConfigurationWithSettings<T>(loadedConfig, primaryProperties);
        }

        public static ColumnConfig SyncronizeColumnConfigurationWithSettings<T>(ColumnConfig loadedConfig, string primaryProperties)
        {
            // Builds a separate ColumnConfig around a new collection seeded from the loaded one.
            // The Column objects themselves are shared with loadedConfig.
            var loadedConfigCopy = new ColumnConfig()
            {
                ViewMode = loadedConfig.ViewMode,
                Columns = new TruelyObservableCollection<Column>(loadedConfig.Columns)
            };
            // Properties in this list are added hidden and with width 0, but only when they are
            // new.
            var propertyNamesThatAreNotVisibleByDefault = new[] { "Patient.FirstName", "Patient.LastName" };
            // "Files" is never added as a new column, but it is kept if it was already saved and
            // is also listed.
            var removedByDefault = new[] { "Files" };


            // filter them from the list

            var plist = primaryProperties.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            // Matching uses string.Equals, so it is case-sensitive, and an empty list removes
            // every column. For example, saved [A, B] with the list "B,C,Files" removes A and adds
            // C, giving [B, C]. Kept columns keep their saved order, and new ones follow in list
            // order.
            var columnsToBeRemoved = loadedConfigCopy.Columns.Where(x => !plist.Any(p => p.Equals(x.DataField))).ToList();
            // This query is deferred and runs during the loop below, checking the current columns
            // for each entry, so a property listed twice is added only once.
            var newProperties = plist.Where(p => !removedByDefault.Contains(p) && !loadedConfigCopy.Columns.Any(c => c.DataField.Equals(p)));
            foreach (var columnToRemove in columnsToBeRemoved)
            {
                loadedConfigCopy.Columns.Remove(columnToRemove);
            }
            foreach (var newPropertyName in newProperties)
            {

                var newColumn = new Column(typeof(T), newPropertyName)
                {
                    Width = propertyNamesThatAreNotVisibleByDefault.Contains(newPropertyName) ? 0 : Column.DefaultWidth,
                    IsVisible = !propertyNamesThatAreNotVisibleByDefault.Contains(newPropertyName)
                };
                loadedConfigCopy.Columns.Add(newColumn);

            }

            foreach (var column in loadedConfigCopy.Columns)
            {
                // Headers are not saved, so they are always rebuilt from the property name and T.
                column.Header = UITools.PropertyNameToLabelString(column.DataField, typeof(T));
            }


            return loadedConfigCopy;
        }

        /// <summary>
        /// Only columns present at this call get the handler.
        /// </summary>
        private static void SignUpToProperyChangedOnColumns(ColumnConfig columnConfig, ISettingsHelper settingsHelper, string settingName, SettingScope settingScope)
        {


            foreach (var column in columnConfig.Columns)
            {
                column.PropertyChanged += (sender, args) =>
                {
                    var c = sender as Column;
                    if (args.PropertyName == nameof(Column.IsVisible))
                    {
                        if (c != null)
                        {
                            // Hiding sets the width to 0 and returns without saving here, which
                            // leaves saving to the Width branch below.
                            if (!c.IsVisible)
                            {
                                c.Width = 0.0;
                                return;
                            }
                            // The width counts as zero only when it is exactly 0. A column shown
                            // again gets Column.DefaultWidth instead of staying zero-wide.
                            if (c.IsVisible && Math.Abs(c.Width) <= 0) { c.Width = Column.DefaultWidth; return; }
                        }
                        columnConfig.SaveToSettings(settingsHelper, settingName, settingScope);
                    }
                    if (args.PropertyName == nameof(Column.Width))
                    {
                        columnConfig.SaveToSettings(settingsHelper, settingName, settingScope);
                    }



                };
            }


        }


        private static void SignUpToCollectionChanged(ColumnConfig columnConfig, ISettingsHelper settingsHelper, string settingName, SettingScope settingScope)
        {
            columnConfig.Columns.CollectionChanged += (sender, args) =>
            {
                // Only reorderings write the settings. Adds, removes and resets return early.
                if (args.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Move) { return; }

                columnConfig.SaveToSettings(settingsHelper, settingName, settingScope);
            };
        }


        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnColumnPropertyChanged(object sender, string propertyName)
        {
            // Passes on the sender it was given rather than this, so listeners see the object that
            // first raised the change.
            PropertyChanged?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
        }







    }
}
