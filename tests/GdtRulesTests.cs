/*
 * Tests the GDT format rules without a server: line parsing and checks, set validity and
 * splitting, value-type and length rules, date conversion, and the length line that GetGdtString
 * adds. It also tests the persisted settings, both through CustomProperties with a plain class and
 * through GdtSettingsModel. The settings tests join the non-parallel "GDT settings" collection,
 * because GdtProcessingTests rewrites the same stored settings.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZALNERO.Atlas.GDT.Logic;
using ZALNERO.Atlas.GDT.Model;
using ValueType = ZALNERO.Atlas.GDT.Logic.ValueType;

namespace ZALNERO.Atlas.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside any other collection, so
    /// the shared settings file is never written by two tests at once.
    /// </summary>
    [CollectionDefinition("GDT settings", DisableParallelization = true)]
    public class GdtSettingsCollection
    {
    }

    public class GdtRulesTests
    {
        [Fact]
        public void ALineChecksItsLengthFieldItsCodeAndItsContent()
        {
            // The length field 014 counts its own 3 digits, the 4-digit code, the 5 content
            // characters and the CRLF: 3 + 4 + 5 + 2 = 14.
            var line = new GdtLine("0143101Huber");
            Assert.Equal(new object[] { 14, "3101", "Huber", true }, new object[] { line.Length, line.Code, line.Content, line.IsValid });
            // A length field that is one too small makes the line invalid, and so does an unknown
            // code on the next line.
            Assert.False(new GdtLine("0133101Huber").IsValid);
            Assert.False(new GdtLine("0149999Huber").IsValid);
            // For code 3102, ten content characters pass (3 + 4 + 10 + 2 = 19). Eleven fail even
            // though their length field 020 is correct, so that code's content is limited to ten
            // characters.
            Assert.True(new GdtLine("0193102abcdefghij").IsValid);
            Assert.False(new GdtLine("0203102abcdefghijk").IsValid);
            // Text that does not start with three digits leaves Code null instead of throwing.
            var broken = new GdtLine("abc3101");
            Assert.Null(broken.Code);
            Assert.False(broken.IsValid);
            // Formatting computes the length field: 3 + 4 + 5 + 2 = 14 for a five-character
            // content, and appends CRLF.
            Assert.Equal("0148402AUDIO\r\n", new GdtLine(GdtCode.Instrument, "AUDIO").GetFormattedString());
        }

        [Fact]
        public void ASetIsValidWithOneLeadingTypeLineAndValidLines()
        {
            System.Collections.Generic.List<GdtSet> parse(string text) => new GdtParser(text).GdtSets.ToList();
            Assert.True(parse("01380006301\r\n0143101Huber\r\n").Single().IsValid());
            // A set is invalid without a type line, with a line whose length field is wrong, and
            // when it has no lines at all.
            Assert.False(parse("0143101Huber\r\n").Single().IsValid());
            Assert.False(parse("01380006301\r\n0133101Huber\r\n").Single().IsValid());
            Assert.False(new GdtSet().IsValid());

            // The leading line without a type stays in the first set together with the first type
            // line. The second type line starts a new set, giving two sets, the first with 2
            // lines.
            var two = parse("0143101Huber\r\n01380006301\r\n01380006302\r\n");
            Assert.Equal(2, two.Count);
            Assert.Equal(2, two[0].GdtLines.Count());
            // Empty text yields null rather than an empty sequence. The processor relies on this
            // to report the file as invalid.
            Assert.Null(new GdtParser(string.Empty).GdtSets);
        }

        [Fact]
        public void EachValueTypeHasItsRule()
        {
            // A null string value counts as valid for the String type.
            Assert.True(ValidationRules.HasValidType(ValueType.String, null));
            // Dates are day-month-year, and the leap-day check follows the real calendar. Times
            // run up to 235959, so 240000 fails.
            Assert.True(ValidationRules.HasValidType(ValueType.Date, "29022024"));
            Assert.False(ValidationRules.HasValidType(ValueType.Date, "29022023"));
            Assert.True(ValidationRules.HasValidType(ValueType.Time, "235959"));
            Assert.False(ValidationRules.HasValidType(ValueType.Time, "240000"));
            Assert.True(ValidationRules.HasValidType(ValueType.Integer, "42"));
            Assert.False(ValidationRules.HasValidType(ValueType.Integer, "4.2"));
            Assert.True(ValidationRules.HasValidType(ValueType.Float, "42"));
            Assert.False(ValidationRules.HasValidType(ValueType.Float, "x"));
            // Only 1, 3 and 5 are accepted as insurance status, and only 1 and 2 as gender.
            Assert.Equal(new[] { true, false, true, false, true }, new[] { "1", "2", "3", "4", "5" }.Select(v => ValidationRules.HasValidType(ValueType.InsuranceStatus, v)));
            Assert.Equal(new[] { false, true, true, false }, new[] { "0", "1", "2", "x" }.Select(v => ValidationRules.HasValidType(ValueType.Gender, v)));
            // A code with no known rule fails instead of passing.
            Assert.False(ValidationRules.HasValidType("9999", "x"));
            // The length limit depends on the code. For 3000, ten characters pass and eleven fail,
            // and 3103 rejects seven.
            Assert.True(ValidationRules.HasValidLength("3000", 10));
            Assert.False(ValidationRules.HasValidLength("3000", 11));
            Assert.False(ValidationRules.HasValidLength("3103", 7));
            Assert.True(ValidationRules.HasValidLength("6350", 60));
        }

        [Fact]
        public void DatesConvertBetweenTheExchangedAndTheStoredForm()
        {
            Assert.Equal("19801224000000", GdtTools.GdtDateToISO8601DateTime("24121980"));
            // An impossible day converts to fourteen zeros, and null stays null.
            Assert.Equal("00000000000000", GdtTools.GdtDateToISO8601DateTime("31021980"));
            Assert.Null(GdtTools.GdtDateToISO8601DateTime(null));
            // The conversion back drops the time part.
            Assert.Equal("24121980", GdtTools.ISO8601DateTimeToGdtDate("19801224103000"));
            Assert.Equal("042", 42.ToZeroPaddedString(3));
            // Padding only widens a number. A value longer than the width is kept whole.
            Assert.Equal("1234", 1234.ToZeroPaddedString(3));
            Assert.Equal("24121980103000", new DateTime(1980, 12, 24, 10, 30, 0).ToGdtDate() + new DateTime(1980, 12, 24, 10, 30, 0).ToGdtTime());
        }

        [Fact]
        public void GetGdtStringAddsTheLengthLineOnceAfterTheTypeLine()
        {
            var set = new GdtSet();
            set.AddGdtLine(GdtCode.GdtType, "6301");
            set.AddGdtLine(GdtCode.LastName, "Huber");
            var text = set.GetGdtString();

            // The length line comes right after the type line. Its content 00041 is the whole
            // text: 13 + 14 + 14 = 41.
            Assert.Equal("01380006301\r\n014810000041\r\n0143101Huber\r\n", text);
            Assert.Equal(41, text.Length);
            // A second call gives the same text, so the length line is not added again.
            Assert.Equal(text, set.GetGdtString());
        }
    }

    /// <summary>
    /// Serialized to XML by CustomProperties in the settings test below. Name starts as "default".
    /// </summary>
    public class StoredSettings
    {
        public string Name { get; set; } = "default";
    }

    [Collection("GDT settings")]
    public class GdtSettingsTests
    {
        [Fact]
        public void CustomPropertiesSavesAndLoadsItsTypeAsXml()
        {
            var settings = CustomProperties<StoredSettings>.Settings;
            // The file is named after the type, with an .xml extension.
            Assert.EndsWith("StoredSettings.xml", CustomProperties<StoredSettings>.FullPath);
            settings.Default.Name = "changed";
            settings.Save();

            Assert.Contains("<Name>changed</Name>", File.ReadAllText(CustomProperties<StoredSettings>.FullPath));
        }

        [Fact]
        public void GdtSettingsModelSavesAChangeAndAddsAndRemovesALabel()
        {
            var model = new GdtSettingsModel();
            var application = Guid.NewGuid();
            var changed = 0;
            model.PropertyChanged += (s, e) => changed++;

            // Alternating between two names guarantees a real change whatever the stored value
            // was, so PropertyChanged fires and the model saves.
            model.ExportFileName = model.ExportFileName == "A.001" ? "B.001" : "A.001";
            Assert.Equal(model.ExportFileName, CustomProperties<GDTSettings>.Settings.Default.ExportFileName);
            Assert.Contains(model.ExportFileName, File.ReadAllText(CustomProperties<GDTSettings>.FullPath));

            // A label with an empty label text is rejected even though it has an argument. An
            // empty argument, however, is allowed.
            Assert.False(model.AddGdtLabel(application, Guid.Empty, "Module", string.Empty, "x"));
            Assert.True(model.AddGdtLabel(application, Guid.Empty, "Module", "AUDIO", string.Empty));
            var label = CustomProperties<GDTSettings>.Settings.Default.GdtLabels.Single(l => l.ApplicationGuid == application);
            Assert.Equal("AUDIO", label.Label);

            Assert.True(model.RemoveGdtLabel(model.GdtLabels.Single(l => l.ApplicationGuid == application)));
            Assert.DoesNotContain(CustomProperties<GDTSettings>.Settings.Default.GdtLabels, l => l.ApplicationGuid == application);
            // Three notifications in total across the name change, the accepted add and the
            // removal.
            Assert.Equal(3, changed);
        }
    }
}
