/*
 * Checks the UI models and helpers of the patient list against a live AtlasTestServer or with no
 * server. The tests cover how QueryParser and QueryBuilder turn search text into a server query,
 * the lock and unsaved-data checks of PatientListModel, saving ColumnConfig through
 * SettingsHelper, field labels taken from the practice's category names, and size parsing. Two
 * tests change static state: the label test restores UserDefinedList in a finally block, and the
 * parser test resets QueryBuilder.FieldStrings before it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Log;
using ZALNERO.Atlas.Tools.Search;
using ZALNERO.Atlas.UI;
using ZALNERO.Atlas.UI.SearchBox;
using ZALNERO.Atlas.UI.SearchResult;

namespace ZALNERO.Atlas.Tests
{
    public class AtlasUiTests
    {
        /// <summary>
        /// Builds the model on the test server's adapter, with a DbLog and a Permissions object on
        /// the same adapter, so its rights come from the seed data.
        /// </summary>
        private static PatientListModel NewPatientList(AtlasTestServer atlas)
        {
            return new PatientListModel(atlas.Adapter, new DbLog(atlas.Adapter), LogManager.GetLog(), new Permissions(atlas.Adapter));
        }

        // TypedSearchResult (and so PatientListModel's search) needs PresentationFramework, which
        // Mono lacks; the query it sends is built by QueryParser and QueryBuilder, tested here.
        [Fact]
        public void ASearchFindsTheMatchingPatientsOnTheServerPageByPage()
        {
            using (var atlas = new AtlasTestServer())
            {
                for (var i = 0; i < 25; i++)
                {
                    // Adds 25 patients, P0 to P24, all named Eva, with last names Muster0 to
                    // Muster24 and a 1990 birth date; every other property of these rows is null.
                    atlas.AddRow("Patient", ("Pid", "P" + i), ("FirstName", "Eva"), ("LastName", "Muster" + i), ("BirthDate", "19900101000000"));
                }

                var fields = new[] { "firstname", "lastname", "birthdate", "Pid" };
                // Parses the text into criteria, applies them to the listed fields as a
                // server-side Where, and orders by Id so that Skip and Take give stable,
                // non-overlapping pages.
                IQueryable<Patient> Search(string text) =>
                    QueryBuilder.OrderBy(QueryBuilder.Where(atlas.Adapter.Entities.Patient, new QueryParser().GetCriteria(text, 0, true), fields), "Id");

                Assert.Equal(25, Search("MUSTER eva").Count());
                // Two pages of 20 give 20 + 5 rows; 25 distinct Ids show that the Id order leaves
                // no gaps and no repeats between the pages.
                var pages = Search("muster").Skip(0).Take(20).ToList().Concat(Search("muster").Skip(20).Take(20).ToList()).ToList();
                Assert.Equal(25, pages.Select(p => p.Id).Distinct().Count());
                // Only the seeded patient Berger matches 1970; all the added rows were born in
                // 1990.
                Assert.Equal("Berger", Search("1970").Single().LastName);

                // The quoted last name and the free term berger must both match, and no row does,
                // so the result is empty.
                Assert.Empty(Search("LastName=\"muster1\" berger").ToList());
                // Eleven rows: Muster1 itself and Muster10 to Muster19, so an equals criterion on
                // a text field also matches longer names that contain the value.
                Assert.Equal(11, Search("lastname=muster1").Count());
                // Pids compare as strings, so P10 and P11 lie in the range while P1 sorts below it
                // and P2 to P9 sort above P11.
                Assert.Equal(new[] { "P10", "P11" }, Search("Pid>=P10 Pid<=P11").ToList().Select(p => p.Pid));
                // The added rows leave Gender null, so Gender=0 matches only the seeded Anna.
                Assert.Equal("Anna", Search("Gender=0").Single().FirstName);
            }
        }

        [Fact]
        public void PatientListModelChecksTheLocksAndUnsavedDataOfTheRegisteredApplications()
        {
            using (var atlas = new AtlasTestServer())
            {
                var patients = NewPatientList(atlas);
                Assert.True(patients.HasCreatePatientPermission);
                Assert.False(patients.HasDeletePatientPermission);
                Assert.Equal("Berger", patients.GetIdPatient(1).LastName);
                // The seeded application is not connected yet, so it holds no lock.
                Assert.False(patients.HasApplicationLock(false, out _));

                var application = atlas.Server.Store.Applications.Single();
                // Editing the XElement the server holds changes what the server reports to the
                // next query, with no event needed.
                application.SetAttributeValue("IsConnected", true);
                application.SetAttributeValue("AllowSwitchPatient", false);
                Assert.True(patients.HasApplicationLock(true, out var locking));
                Assert.Equal("Audiometry", locking);
                // After the call with true, the server's broadcast list holds
                // PENDINGPATIENTCHANGE.
                Assert.Contains("PENDINGPATIENTCHANGE", atlas.Server.Store.Broadcasts);
                Assert.False(patients.HasUnsavedData(false, out _));

                application.SetAttributeValue("HasUnsavedData", true);
                Assert.True(patients.HasUnsavedDataOrApplicationLock(out var names));
                Assert.Contains("Audiometry", names);
            }
        }

        [Fact]
        public void ColumnConfigSavesAndLoadsItsColumnsThroughTheSettings()
        {
            using (var atlas = new AtlasTestServer())
            {
                // A new temporary file serves as the settings file, so each run starts from empty
                // saved settings.
                var settings = new SettingsHelper(atlas.Adapter, "Tests", System.IO.Path.GetTempFileName());
                // The application-scope setting lists the primary properties, and the order of the
                // loaded columns follows it.
                settings.SetSetting(this, "PrimaryPropertiesOnPatient", SettingScope.Application, "LastName,FirstName,Pid");

                var config = ColumnConfig.LoadColumnConfigFromSetting<Patient>(settings, "Columns", SettingScope.User, "PrimaryPropertiesOnPatient", "ViewMode", "Width");
                Assert.Equal(new[] { "LastName", "FirstName", "Pid" }, config.Columns.Select(c => c.DataField));
                // No view mode has been saved yet, so the loaded config holds CombinedView.
                Assert.Equal(ViewMode.CombinedView, config.ViewMode);

                object changedColumn = null, forwardedColumn = null;
                config.Columns.PropertyChanged += (sender, e) => changedColumn = sender;
                config.PropertyChanged += (sender, e) => forwardedColumn = sender;
                config.Columns[1].IsVisible = false;
                // The list view reads the changed column from the sender to keep one column visible.
                Assert.Same(config.Columns[1], changedColumn);
                Assert.Same(config.Columns[1], forwardedColumn);
                // The hidden column and this view mode are saved through the settings, which is
                // why the second load below reads both back.
                config.ViewMode = ViewMode.GridView;
                var loaded = ColumnConfig.LoadColumnConfigFromSetting<Patient>(settings, "Columns", SettingScope.User, "PrimaryPropertiesOnPatient", "ViewMode", "Width");
                Assert.False(loaded.Columns.Single(c => c.DataField == "FirstName").IsVisible);
                Assert.Equal(ViewMode.GridView, loaded.ViewMode);

                // Without settings there are no columns, and a change is saved nowhere.
                var unsaved = ColumnConfig.LoadColumnConfigFromSetting<Patient>(null, "Columns", SettingScope.User, "PrimaryPropertiesOnPatient", "ViewMode", "Width");
                Assert.Empty(unsaved.Columns);
                // With no settings this change must still succeed; the test only needs it not to
                // throw.
                unsaved.ViewMode = ViewMode.GridView;
            }
        }

        [Fact]
        public void ThePracticesCategoryNamesReplaceTheDefaultLabels()
        {
            // Kept so that the finally block can restore the shared singleton for other tests.
            var names = UserDefinedFieldsSingleton.Instance.UserDefinedList;
            // Seven names for Category1 to Category7; only the first differs from its default
            // label.
            UserDefinedFieldsSingleton.Instance.UserDefinedList = new[] { "Allergy", "Category2", "Category3", "Category4", "Category5", "Category6", "Category7" };
            try
            {
                Assert.Equal("Allergy", UITools.PropertyNameToLabelString("Category1", typeof(Patient)));
                Assert.Equal("Category2", UITools.PropertyNameToLabelString("category2", typeof(Patient)));
                // A label maps back to its field, and a required field asked for its mark gets it.
                Assert.Equal("Pid", UITools.PatientLocalizedFieldStrings("Patient id"));
                Assert.Equal("Category1", UITools.PatientLocalizedFieldStrings("Allergy"));
                Assert.Equal("First name *", UITools.PropertyNameToLabelString("FirstName", typeof(Patient), true, true));
                // Without the practice's names the default labels stay.
                UserDefinedFieldsSingleton.Instance.UserDefinedList = null;
                Assert.Equal("First name", UITools.PropertyNameToLabelString("FirstName", typeof(Patient)));
            }
            finally
            {
                UserDefinedFieldsSingleton.Instance.UserDefinedList = names;
            }
        }

        [Fact]
        public void ParseSizeToMbReadsTheUnitOfASize()
        {
            Assert.Equal(12.5, DatabaseInformationModel.ParseSizeToMb("12.5 MB"));
            // The unit is read from the text: 2 GB is 2 × 1024 = 2048 MB, and 512 KB is 512 / 1024
            // = 0.5 MB.
            Assert.Equal(2048, DatabaseInformationModel.ParseSizeToMb("2 GB"));
            Assert.Equal(0.5, DatabaseInformationModel.ParseSizeToMb("512 KB"));
            // A null size gives 0 instead of throwing.
            Assert.Equal(0, DatabaseInformationModel.ParseSizeToMb(null));
        }

        [Fact]
        public void TheSearchTextIsReadIntoCriteria()
        {
            // Clears field strings that another test may have set on the static QueryBuilder.
            QueryBuilder.FieldStrings = null;
            var criteria = new QueryParser().GetCriteria("anna PatientId = 3 Pid>=\"10 01\"", 0, true);
            // The quotes keep the space in 10 01 as one value, and the spaces around = still split
            // PatientId and 3 into a field and a value.
            Assert.Equal(new[] { "anna", "PatientId", "3", "Pid", "10 01" }, criteria.Select(c => c.Text));
            Assert.Equal(new[] { true, false, true, false, true }, criteria.Select(c => c.IsValue));
            // The operator sits on the field criterion, at index 3 (Pid).
            Assert.Equal(">=", criteria[3].Operation);

            // With 3 and true the two-letter term an is dropped; with false it is kept as one
            // criterion.
            Assert.Empty(new QueryParser().GetCriteria("an", 3, true));
            Assert.Single(new QueryParser().GetCriteria("an", 3, false));
            // An operator with no field before it, or no value after it, raises a FormatException.
            Assert.Throws<FormatException>(() => new QueryParser().GetCriteria("= 3", 0, true));
            Assert.Throws<FormatException>(() => new QueryParser().GetCriteria("Pid =", 0, true));
        }
    }
}
