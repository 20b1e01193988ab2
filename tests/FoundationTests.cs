/*
 * Tests the logging, localization and container basics of the framework directly. One test
 * observes a TraceSourceLog by attaching a recording listener to its private TraceSource. Another
 * swaps the static LogManager.GetLog delegate and restores it afterwards. Another registers types
 * nested in this class with IoCBuilder and resolves them again. LogManager and IoCBuilder are
 * static, so changes made here outlive a single test, which is why the log test puts the previous
 * delegate back in a finally block.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Xunit;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Log;
using ZALNERO.Atlas.MVVM;

namespace ZALNERO.Atlas.Tests
{
    public class FoundationTests
    {
        /// <summary>
        /// Collects everything the trace source writes into one string, so assertions can search
        /// the output without a console or file.
        /// </summary>
        private class Recorder : TraceListener
        {
            public string Text = string.Empty;

            public override void Write(string message) => Text += message;

            public override void WriteLine(string message) => Text += message + "\n";
        }

        [Fact]
        public void TraceSourceLogWritesTheFormattedMessageOrTheNoticeForAFormatThatDoesNotFit()
        {
            var log = new TraceSourceLog("FoundationTests");
            // The TraceSource sits in a private instance field named "log". It is read by
            // reflection so a listener can be attached. If that field is renamed, GetField returns
            // null and the test fails on the cast chain.
            var source = (TraceSource)typeof(TraceSourceLog).GetField("log", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(log);
            var recorder = new Recorder();
            // Raising the switch to All lets both the Info and the Warn entries through, whatever
            // level the source was created with.
            source.Switch.Level = SourceLevels.All;
            source.Listeners.Add(recorder);

            // Two placeholders with two arguments format normally. The doubled braces become
            // literal single braces, which gives the text asserted below.
            log.Info("{0} and {{x}} {1}", "a", 2);
            log.Warn("{0} {1}", "only one");

            Assert.Contains("a and {x} 2", recorder.Text);
            Assert.Contains("TraceSourceLog: Invalid number of arguments", recorder.Text);
        }

        [Fact]
        public void LogManagerHandsOutItsNullLogUntilOneIsSet()
        {
            // GetLog is a static delegate shared by every test, so the original is kept and
            // restored in the finally block.
            var before = LogManager.GetLog;
            try
            {
                ILog nullLog = LogManager.GetLog();
                // Two calls return the same instance, so the default delegate hands out one shared
                // null log rather than a new one each time.
                Assert.Same(nullLog, LogManager.GetLog());
                // A format that does not match its arguments must be ignored by the null log
                // without throwing.
                nullLog.Info("{0} {1}", "ignored");

                var log = new TraceSourceLog("Set");
                LogManager.GetLog = () => log;
                Assert.Same(log, LogManager.GetLog());
            }
            finally
            {
                LogManager.GetLog = before;
            }
        }

        [Fact]
        public void EachLocalizationPartReturnsItsTexts()
        {
            Assert.Equal("Unsaved data exists in: {0}", AtlasUI.Localization.Resources.CommonDialogs_InfoFormat_UnsavedDataExist);
            // For this part the expected text is the resource name itself, not a translated
            // sentence.
            Assert.Equal("DialogBase_InfoAccessText_Ok", BririDor.Localization.Resources.DialogBase_InfoAccessText_Ok);
            Assert.Equal("GDT Module", global::GDT.Localization.Resources.App_InfoHeader_ModuleTitle);
        }

        public class Registered
        {
        }

        public interface IShared
        {
        }

        public class Shared : IShared
        {
        }

        [Fact]
        public void IoCBuilderRegistersAndResolvesATypeAndAnInstance()
        {
            IoCBuilder.RegisterType(typeof(Registered));
            // A type registered by Type is resolved by its full name as a string. For a nested
            // class that name includes the enclosing class.
            Assert.IsType<Registered>(IoCBuilder.GetInstance(typeof(Registered).FullName));

            var shared = new Shared();
            IoCBuilder.RegisterInstance<IShared>(shared);
            // An instance registered under an interface comes back as the very same object, not a
            // new one.
            Assert.Same(shared, IoCBuilder.GetInstance<IShared>());
        }
    }
}
