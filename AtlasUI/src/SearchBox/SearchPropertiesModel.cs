/*
 * Builds the list of patient fields a user can search on and keeps each field's visibility flag
 * stored in settings. ReadSettings merges the database-scoped primary and secondary property
 * lists, drops hidden secondary names and two fixed names, and marks a column visible when its
 * name is in the local SearchableColumnConfiguration string. Any PropertyChanged on the collection
 * writes the visible columns back through SaveToSettings. A database change to the primary or
 * secondary list rebuilds the collection, saves it, and swaps it in through the notifying
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Log;
using ZALNERO.Atlas.Tools;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZALNERO.Atlas.UI.SearchBox
{
    /// <summary>
    /// ViewModel class managing searchable fields on Patient.
    /// The setter for SearchableFieldsOnPatient is private. All updates are made through the ISettingsHelper interface methods.
    /// </summary>
    public class SearchPropertiesModel : ISearchPropertiesModel, INotifyPropertyChanged
    {
        #region Feilds

        private readonly ZALNERO.Atlas.Interface.ILog log;

        /// <summary>
        /// Replaced as a whole when the database lists change, so holders of the old instance stop
        /// seeing updates.
        /// </summary>
        private TruelyObservableCollection<Column> searchableFieldsOnPatient;

        /// <summary>
        /// Supplies the four database-scoped lists and the local searchable-columns string, and
        /// raises DatabaseSettingsChanged.
        /// </summary>
        private readonly ZALNERO.Atlas.Adapter.ISettingsHelper settingsHelper;

        #endregion

        #region Public

        /// <summary>
        /// Gets the SearchableFieldsOnPatient. Read only.
        /// Changes are to be made on settings only.
        /// </summary>
        public TruelyObservableCollection<Column> SearchableFieldsOnPatient
        {
            get { return this.searchableFieldsOnPatient; }
            private set
            {
                this.searchableFieldsOnPatient = value;
                // Lets bindings pick up a collection swapped in after a database change; the
                // constructor sets the field directly, so no notification is raised there.
                this.OnPropertyChanged(nameof(this.SearchableFieldsOnPatient));
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchPropertiesModel"/> class.
        /// </summary>
        /// <param name="settingsHelper">The settings helper.</param>
        public SearchPropertiesModel(ZALNERO.Atlas.Adapter.ISettingsHelper settingsHelper)
        {
            this.settingsHelper = settingsHelper;
            this.log = ZALNERO.Atlas.Log.LogManager.GetLog(); ;

            // populate fields
            this.searchableFieldsOnPatient = this.ReadSettings(typeof(Patient));

            // fire on any change to column.IsVisible
            this.searchableFieldsOnPatient.PropertyChanged += (sender, args) =>
                                                              {
                                                                  // Reads the field when the event fires, so after a
                                                                  // swap this handler saves the current collection
                                                                  // rather than the one it was attached to.
                                                                  this.SaveToSettings(this.searchableFieldsOnPatient);
                                                              };

            // fire on external change to list
            this.settingsHelper.DatabaseSettingsChanged += (setter, id) =>
                                                              {
                                                                  // Substring match on the id, so any id containing
                                                                  // either name triggers a rebuild.
                                                                  if (id.Contains("PrimaryPropertiesOnPatient") || id.Contains("SecondaryPropertiesOnPatient"))
                                                                  {
                                                                      var searchableFields = this.ReadSettings(typeof(Patient));
                                                                      // Saving right away rewrites the local string to
                                                                      // hold only the names still in the rebuilt list, so
                                                                      // a property removed from the database lists drops
                                                                      // out of the stored selection.
                                                                      this.SaveToSettings(searchableFields);
                                                                      // The handler captures the new collection and is
                                                                      // attached before the swap, so edits made once
                                                                      // consumers rebind are persisted.
                                                                      searchableFields.PropertyChanged += (sender, args) =>
                                                                                                          {
                                                                                                              this.SaveToSettings(searchableFields);
                                                                                                          };
                                                                      this.SearchableFieldsOnPatient = searchableFields;
                                                                  }
                                                              };
        }

        #endregion

        #region Private

        #region Reading/Saving Settings

        /// <summary>
        /// Reads settings.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <returns>
        /// The searchable columns, marked visible when found in local settings.
        /// </returns>
        private TruelyObservableCollection<Column> ReadSettings(Type entityType)
        {
            var columnsList = new TruelyObservableCollection<Column>();

            List<string> searchablePropertiesList;

            #region Private Members

            // All four lists come from database scope; only the searchable selection is read from
            // local scope.
            var primaryProperties = this.settingsHelper.GetSetting<string>("PrimaryPropertiesOnPatient", SettingScope.Database);
            var secondaryProperties = this.settingsHelper.GetSetting<string>("SecondaryPropertiesOnPatient", SettingScope.Database);
            var systemHiddenProperties = this.settingsHelper.GetSetting<string>("SystemHiddenPropertiesOnPatient", SettingScope.Database);
            var userHiddenProperties = this.settingsHelper.GetSetting<string>("UserHiddenPropertiesOnPatient", SettingScope.Database);
            // string.Join treats a null entry as empty, so system "Pid" and a null user list give
            // "Pid,". This value is never null.
            var tempHiddenProperties = string.Join(",", new List<string> { systemHiddenProperties, userHiddenProperties });

            // A null setting becomes "", and splitting that yields one empty entry, not an empty
            // list.
            var primaryPropertiesList = new List<string>((primaryProperties ?? "").Split(','));
            var secondaryPropertiesList = new List<string>((secondaryProperties ?? "").Split(','));
            var hiddenPropertiesList = new List<string>((tempHiddenProperties ?? "").Split(','));
            try
            {
                var tempSettingsString = this.settingsHelper.GetSetting<string>("SearchableColumnConfiguration", SettingScope.Local);

                searchablePropertiesList = new List<string>((tempSettingsString ?? "").Split(','));
            }
            catch
            {
                // settings don't exist, empty list means default.
                searchablePropertiesList = new List<string>();

                // A failed local read is only logged at verbose level, and every column then
                // starts hidden.
                this.log.Verbose(" Reading local settings failed. Settings Id: PrimaryPropertiesOnPatient / SecondaryPropertiesOnPatient. {0}", this.ToString());
            }

            #endregion

            var allPropertiesList = new List<string>();
            // Primary names are kept even when they are listed as hidden; only Files and
            // AdjustedAge are excluded. Secondary names are also dropped when they appear in the
            // hidden list.
            allPropertiesList.AddRange(primaryPropertiesList.Where(p => p.Equals("Files") == false && p.Equals("AdjustedAge") == false));
            allPropertiesList.AddRange(secondaryPropertiesList.Where(s => hiddenPropertiesList.Contains(s) == false
                                                                            && s.Equals("Files") == false
                                                                            && s.Equals("AdjustedAge") == false));

            foreach (var propertyName in allPropertiesList)
            {
                // Visibility comes only from the local selection, so a missing or empty setting
                // leaves every column unsearchable.
                var column = new Column(entityType, propertyName) { IsVisible = false };

                // if property found in local settings, it is searchable
                if (searchablePropertiesList.Contains(propertyName))
                    column.IsVisible = true;

                columnsList.Add(column);
            }
            return columnsList;
        }

        /// <summary>
        /// Save to local settings
        /// </summary>
        private void SaveToSettings(IEnumerable<Column> searchableFields)
        {
            // Joins the DataField of each visible column with a trailing comma: A visible, B
            // hidden and C visible give "A,C,". ReadSettings splits this back into A, C and a
            // trailing empty entry.
            var searchableFieldsString = searchableFields.Aggregate("", (current, column) => column.IsVisible ? $"{current}{column.DataField}," : current);

            try
            {
                // Runs on every collection change, so each toggle rewrites the whole string.
                this.settingsHelper.SetSetting(this, "SearchableColumnConfiguration", SettingScope.Local, searchableFieldsString);
            }

            catch (Exception)
            {
                // Write failures are swallowed so the change handlers do not throw; the in-memory
                // visibility stays as set even though it was not stored.
                HelperMethods.BreakIfDebuggerIsAttached("Setting does not exist or error writing setting.");
            }
        }

        #endregion

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers, nothing is raised.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
