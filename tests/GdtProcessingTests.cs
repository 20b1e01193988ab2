/*
 * Drives GdtProcessor end to end through real host, settings and history models against an
 * in-process Atlas test server. Each test builds GDT text with the Gdt helper and hands it to the
 * processor through a file service that only records whether the file was removed. It then
 * inspects the server's rows and state, the history entries and the export files. xUnit creates a
 * fresh instance for each test, so every test gets its own server, history and export directory.
 * The GDT settings, however, are shared and persisted, so the collection attribute keeps these
 * tests from running alongside the settings tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.GDT.Logic;
using ZALNERO.Atlas.GDT.Model;

namespace ZALNERO.Atlas.Tests
{
    /// <summary>
    /// The processing of GDT files through the real host, settings and history models against the
    /// Atlas server stand-in. GdtFileService shows a message box on failure, which Mono cannot
    /// load, so the files are handed over through IGdtFileService.
    /// </summary>
    [Collection("GDT settings")]
    public sealed class GdtProcessingTests : IDisposable
    {
        /// <summary>
        /// Disposed in Dispose after each test. Its Adapter and Store are what the host, processor
        /// and assertions all read and write.
        /// </summary>
        private readonly AtlasTestServer atlas = new AtlasTestServer();
        private readonly HistoryModel history = new HistoryModel();
        private readonly GdtSettingsModel settings = new GdtSettingsModel();
        private readonly GdtHostModel host;
        private readonly GdtProcessor processor;
        private readonly List<string> notices = new List<string>();
        /// <summary>
        /// A new GUID-named temporary folder per test instance, so export file numbering never sees
        /// files from another test.
        /// </summary>
        private readonly string exportDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public GdtProcessingTests()
        {
            // The baseline for every test is that patients are matched by ID alone, invalid sets
            // are imported anyway, and no import window is shown. Individual tests override these
            // before processing.
            settings.UsePersonIdOnly = true;
            settings.UseStrictValidation = false;
            settings.ShowImportWindow = false;
            settings.ExportDirectory = exportDirectory;
            settings.ExportFileName = "Client.001";
            // Labels persisted by earlier runs are removed through the model, so only labels a
            // test adds can start an application. ToList copies the collection first because
            // RemoveGdtLabel changes it during the loop.
            foreach (var label in settings.GdtLabels.ToList())
            {
                settings.RemoveGdtLabel(label);
            }

            host = new GdtHostModel(atlas.Adapter, history, new DbLog(atlas.Adapter));
            // The notification callback keeps only the header, which lets the login test compare
            // exact header texts.
            processor = new GdtProcessor(atlas.Adapter, host, settings, history, null, (message, header) => notices.Add(header));
        }

        /// <summary>
        /// Replaces file access. A null Text makes ReadGdtFile return null. Removed records whether
        /// the processor chose to delete the input file.
        /// </summary>
        private class TextFileService : IGdtFileService
        {
            public string Text;
            public bool Removed;

            public GdtParser ReadGdtFile() => Text == null ? null : new GdtParser(Text);

            public void RemoveGdtFile() => Removed = true;
        }

        /// <summary>
        /// Builds a single set whose first line is the type, written as the enum's numeric value,
        /// followed by the given lines in order. GetGdtString then inserts the length line after
        /// the type line, as GdtRulesTests checks.
        /// </summary>
        internal static string Gdt(GdtType type, params (string Code, string Content)[] lines)
        {
            var set = new GdtSet();
            set.AddGdtLine(GdtCode.GdtType, ((int)type).ToString());
            foreach (var line in lines)
            {
                set.AddGdtLine(line.Code, line.Content);
            }

            return set.GetGdtString();
        }

        private TextFileService Process(string text)
        {
            var file = new TextFileService { Text = text };
            processor.Process(file);
            return file;
        }

        /// <summary>
        /// Single fails if no row or several rows share the Pid, so each call also asserts that the
        /// ID is unique.
        /// </summary>
        private Dictionary<string, object> PatientRow(string pid) => atlas.Set("Patient").Rows.Single(r => (string)r["Pid"] == pid);

        /// <summary>
        /// Item2 of a history entry holds its text, and matching is by substring.
        /// </summary>
        private bool HistoryHas(string text) => history.Entries.Any(e => e.Item2.Contains(text));

        [Fact]
        public void ATransferDataFileCreatesAndSelectsANewPatientAndASecondOneWithAnotherAddressUpdatesIt()
        {
            var file = Process(Gdt(GdtType.TransferData, (GdtCode.PatientNumber, "5001"), (GdtCode.LastName, "Huber"), (GdtCode.FirstName, "Lena"),
                (GdtCode.BirthDate, "24121980"), (GdtCode.Gender, "2"), (GdtCode.City, "Linz")));

            var row = PatientRow("5001");
            // The incoming gender code "2" is stored as 0. The eight-digit day-month-year birth
            // date is stored as fourteen year-first digits with a zero time.
            Assert.Equal(new object[] { "Lena", "Huber", "19801224000000", 0, "Linz" }, new[] { row["FirstName"], row["LastName"], row["BirthDate"], row["Gender"], row["City"] });
            Assert.Equal(row["Id"], atlas.Server.Store.State["CurrentPatientId"]);
            Assert.True(file.Removed);
            // The creation is also written to the server's Log set, with the new row's Id and a
            // Crud value of 1.
            Assert.Contains(atlas.Set("Log").Rows, l => (int)l["ObjectId"] == (int)row["Id"] && (int)l["Crud"] == 1);

            var moved = Gdt(GdtType.TransferData, (GdtCode.PatientNumber, "5001"), (GdtCode.LastName, "Huber"), (GdtCode.FirstName, "Lena"),
                (GdtCode.BirthDate, "24121980"), (GdtCode.Gender, "2"), (GdtCode.City, "Linz"), (GdtCode.Address, "Hauptplatz 1"));
            Process(moved);
            // PatientRow would fail if a second row had been created, so the same Pid with a new
            // address updates the existing patient.
            Assert.Equal("Hauptplatz 1", PatientRow("5001")["Address"]);
            Assert.Equal(3, history.Entries.Count());
            // AreEqual compares the parsed GDT patient with the stored one. It holds after the
            // update and stops holding once only the city differs.
            Assert.True(new GdtPatient(new GdtParser(moved).GdtSets.Single()).AreEqual(host.GetPatient("5001")));
            Assert.False(new GdtPatient(new GdtParser(moved.Replace("Linz", "Wels")).GdtSets.Single()).AreEqual(host.GetPatient("5001")));
        }

        [Fact]
        public void WithoutPersonIdOnlyADifferentNameGivesANewPatient()
        {
            // With this setting off, the name takes part in matching. The same Pid with a
            // different last name therefore creates a second patient instead of updating the
            // first.
            settings.UsePersonIdOnly = false;
            Process(Gdt(GdtType.TransferData, (GdtCode.PatientNumber, "1001"), (GdtCode.LastName, "Berger"), (GdtCode.FirstName, "Anna"), (GdtCode.BirthDate, "01011970")));
            Assert.Single(atlas.Set("Patient").Rows, r => (string)r["Pid"] == "1001");

            Process(Gdt(GdtType.TransferData, (GdtCode.PatientNumber, "1001"), (GdtCode.LastName, "Bergmann"), (GdtCode.FirstName, "Anna"), (GdtCode.BirthDate, "01011970")));
            Assert.Equal(2, atlas.Set("Patient").Rows.Count(r => (string)r["Pid"] == "1001"));
        }

        [Fact]
        public void ARequestMeasurementStartsTheApplicationOfItsLabelWithTheLabelsArgument()
        {
            var recorded = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            var script = Path.ChangeExtension(recorded, ".sh");
            // The script writes its command-line arguments to the recorded file, so the test can
            // see exactly which arguments the processor passed. The chmod call means this test
            // needs a Unix-like system.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > " + recorded + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            var application = atlas.Server.Store.Applications.Single();
            application.SetAttributeValue("ExecutablePath", script);
            // The label ties the instrument code AUDIO to the single application on the server and
            // to the argument "--tone".
            settings.AddGdtLabel(Guid.Parse((string)application.Attribute("Guid")), Guid.Empty, "Audiometry", "AUDIO", "--tone");

            Process(Gdt(GdtType.RequestMeasurement, (GdtCode.PatientNumber, "1001"), (GdtCode.Instrument, "AUDIO")));
            // The application is started as a separate process, so the test polls until the script
            // has written its output.
            AtlasTestServer.WaitFor(() => File.Exists(recorded) && File.ReadAllText(recorded).Length > 0);
            Assert.Equal("--tone", File.ReadAllText(recorded).Trim());
            // Pid 1001 belongs to the patient with Id 1 in the server's initial data. The request
            // selects that patient before the application is started.
            Assert.Equal(1, atlas.Server.Store.State["CurrentPatientId"]);
            Assert.True(HistoryHas("Audiometry"));

            // No label exists for this instrument code, so nothing is started and the history
            // records the unknown code.
            Process(Gdt(GdtType.RequestMeasurement, (GdtCode.PatientNumber, "1001"), (GdtCode.Instrument, "TYMP")));
            Assert.True(HistoryHas("TYMP"));
        }

        [Fact]
        public void StrictValidationSkipsAnInvalidSetAndAnUnknownTypeIsLogged()
        {
            settings.UseStrictValidation = true;
            // An impossible calendar day fails strict validation. The whole set is skipped, and
            // the history names the offending value.
            Process(Gdt(GdtType.TransferData, (GdtCode.PatientNumber, "6001"), (GdtCode.BirthDate, "31021980")));
            Assert.DoesNotContain(atlas.Set("Patient").Rows, r => (string)r["Pid"] == "6001");
            Assert.True(HistoryHas("31021980"));

            settings.UseStrictValidation = false;
            Process(Gdt(GdtType.TransferData, (GdtCode.PatientNumber, "6001"), (GdtCode.BirthDate, "31021980")));
            // Without strict validation the same set is imported, and the unconvertible birth date
            // is stored as fourteen zeros.
            Assert.Equal("00000000000000", PatientRow("6001")["BirthDate"]);

            // A measurement-data type is not handled as input. Processing only logs it, and the
            // history contains its type code.
            Process(Gdt(GdtType.TransferMeasurementData, (GdtCode.PatientNumber, "6001")));
            Assert.True(HistoryHas("6310"));
            Process("no gdt here");
            // Counts only history entries whose third item is 0. The strictly rejected set, the
            // unhandled type and the text that is not GDT add up to three.
            Assert.Equal(3, history.Entries.Count(e => e.Item3 == 0));
            // Empty text makes the parser's set list null. The file is still removed, and the
            // history reports it as invalid.
            var empty = Process(string.Empty);
            Assert.True(empty.Removed);
            Assert.True(HistoryHas("Gdt file is invalid"));
        }

        [Fact]
        public void AShowMeasurementSelectsTheSessionAtItsTimeOrLogsThatThereIsNone()
        {
            Process(Gdt(GdtType.ShowMeasurement, (GdtCode.PatientNumber, "1001"), (GdtCode.DayOfTreatment, "02012026"), (GdtCode.TimeOfTreatment, "103000")));
            Assert.Equal(1, atlas.Server.Store.State["CurrentSessionId"]);

            Process(Gdt(GdtType.ShowMeasurement, (GdtCode.PatientNumber, "1001"), (GdtCode.DayOfTreatment, "03012026"), (GdtCode.TimeOfTreatment, "103000")));
            Assert.True(HistoryHas("Measurement not found"));
        }

        [Fact]
        public void ARequestDataWritesThePatientAsAValidExportFile()
        {
            // The first request carries receiver and sender IDs, and the second carries none. Each
            // request writes its own export file, and the second gets the next number because
            // Client.001 already exists.
            Process(Gdt(GdtType.RequestData, (GdtCode.PatientNumber, "1001"), (GdtCode.GdtIdReceiver, "ATLAS001"), (GdtCode.GdtIdSender, "PRAXIS01")));
            Process(Gdt(GdtType.RequestData, (GdtCode.PatientNumber, "1001")));

            var set = new GdtParser(File.ReadAllText(Path.Combine(exportDirectory, "Client.001"))).GdtSets.Single();
            // Each line's length field equals the text of the line plus 2 for the CRLF that Line
            // does not contain.
            Assert.All(set.GdtLines, line => Assert.Equal(line.Line.Length + 2, line.Length));
            // The file-length line must equal the sum of all line lengths, including its own.
            Assert.Equal(set.GdtLines.Sum(line => line.Length), int.Parse(set.GetContent(GdtCode.LengthOfFile)));
            // The export uses the reply type, and its receiver is the sender ID from the request.
            // A stored gender of 0 is written back as "2".
            Assert.Equal(new[] { "6301", "Berger", "01011970", "PRAXIS01", "2" },
                new[] { GdtCode.GdtType, GdtCode.LastName, GdtCode.BirthDate, GdtCode.GdtIdReceiver, GdtCode.Gender }.Select(set.GetContent));
            Assert.True(File.Exists(Path.Combine(exportDirectory, "Client.002")));
            // Counts only history entries whose third item is 1: one for each of the two exports.
            Assert.Equal(2, history.Entries.Count(e => e.Item3 == 1));
        }

        [Fact]
        public void ASavedSessionOfTheSelectedPatientIsWrittenAsMeasurementData()
        {
            // Only sessions of the selected patient are exported, so the patient is selected
            // before the session is saved.
            host.TrySelectPatient(host.GetPatient("1001"));
            atlas.Adapter.Entities.AddToSession(new Adapter.DataService.Session { PatientId = 1, Name = "Tone audiometry", CreateDate = "20261218093000" });
            atlas.Adapter.Entities.SaveChanges();

            var export = Path.Combine(exportDirectory, "Client.001");
            // The export runs asynchronously after SaveChanges. Waiting for the history entry that
            // names the session ensures the file has been written.
            AtlasTestServer.WaitFor(() => history.Entries.Any(e => e.Item2.Contains("Tone audiometry")));
            var set = new GdtParser(File.ReadAllText(export)).GdtSets.Single();
            // The session's fourteen-digit CreateDate is split into a day-month-year treatment day
            // and a six-digit treatment time.
            Assert.Equal(new[] { "6310", "1001", "18122026", "093000" },
                new[] { GdtCode.GdtType, GdtCode.PatientNumber, GdtCode.DayOfTreatment, GdtCode.TimeOfTreatment }.Select(set.GetContent));
        }

        [Fact]
        public void WithoutAUserNothingIsImportedAndTheUserIsTold()
        {
            // A current user ID of 0 means no one is logged in. The processor then imports nothing
            // and keeps the file so it can be processed later.
            atlas.Server.Store.State["CurrentUserId"] = 0;
            var file = Process(Gdt(GdtType.TransferData, (GdtCode.PatientNumber, "7001")));
            Assert.False(file.Removed);
            Assert.DoesNotContain(atlas.Set("Patient").Rows, r => (string)r["Pid"] == "7001");
            // Exactly one notification is raised, and its header is the login-required text.
            Assert.Equal(new[] { global::GDT.Localization.Resources.NotificationViewModel_InfoHeader_LoginRequired }, notices);
        }

        [Fact]
        public void StartAndStopOfTheWatchingAreLoggedInTheHistoryAndTheWatcherFollowsTheSettings()
        {
            using (var watcher = new GDT.Utils.FileSystemWatcherFactory().Create(exportDirectory))
            {
                // Setting IsProcessing turns the watcher on and off and writes start and stop
                // entries into the history.
                var processingMode = new ProcessingModeService(watcher, history, settings);
                processingMode.IsProcessing = true;
                Assert.True(watcher.EnableRaisingEvents);
                processingMode.IsProcessing = true;
                processingMode.IsProcessing = false;

                Assert.False(watcher.EnableRaisingEvents);
                // Each entry is cut at " for files", so only the text before the file pattern is
                // compared.
                Assert.Equal(new[] { "GDT watching path " + exportDirectory, "GDT watcher stopped for path " + exportDirectory },
                    history.Entries.Select(e => e.Item2.Split(new[] { " for files" }, StringSplitOptions.None)[0]));

                // A folder set on the settings page is created and watched, with the pattern set there.
                var importDirectory = Path.Combine(exportDirectory, "Import");
                settings.ImportDirectory = importDirectory;
                settings.ImportFileName = "*.001";
                Assert.True(Directory.Exists(importDirectory));
                Assert.Equal(importDirectory, watcher.Path);
                Assert.Equal("*.001", watcher.Filter);
            }
        }

        /// <summary>
        /// Runs after each test and stops that instance's server.
        /// </summary>
        public void Dispose()
        {
            atlas.Dispose();
        }
    }
}
