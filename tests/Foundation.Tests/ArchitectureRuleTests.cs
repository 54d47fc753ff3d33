/*
 * Tests for the architecture library: an action run through the background messenger, the settings
 * store's handling of unreadable files, typed values, empty branches and branch paths, the log
 * builder's time format, and the multi-sink log target's type filtering. xUnit builds a new
 * instance of the class for each test, so the constructor gives every test its own temporary
 * folder and Dispose deletes it with everything in it. The settings tests write and reopen files
 * only inside that folder, so no test sees another test's files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Target;
using WelmeLio.Core.Architecture.Settings;
using Xunit;

namespace Foundation.Tests
{
    public class ArchitectureRuleTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance keeps the folders of different tests and runs apart.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ArchTests_" + Guid.NewGuid().ToString("N"));

        public ArchitectureRuleTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        /// <summary>
        /// Doubler writes twice the parameter into Result, and throws for a negative parameter so
        /// that the test can see the error reach the caller. Initialise and Abandon do nothing.
        /// </summary>
        private class Doubler : IAsynAction<int, int>
        {
            public void Initialise(Monitor<int, int> monitor) { }
            public void Execute(Monitor<int, int> monitor)
            {
                if (monitor.Parameter < 0)
                    throw new InvalidOperationException("negative");
                monitor.Result = monitor.Parameter * 2;
            }
            public void Abandon() { }
        }

        [Fact]
        public void RunExecutesTheActionOnTheCallingThreadAndRethrowsItsError()
        {
            // The action sets Result to 21 * 2 = 42, and the test expects Run to return that
            // Result. With -1 the action throws, and the test expects Run to throw the same
            // exception type.
            Assert.Equal(42, Background.Messenger.Run<Doubler, int, int>(21));
            Assert.Throws<InvalidOperationException>(() => Background.Messenger.Run<Doubler, int, int>(-1));
        }

        [Fact]
        public void BadSettingsFileIsSetAsideAndReplacedOnSave()
        {
            string file = Path.Combine(_dir, "app.settings");
            // The Settings and Window elements are never closed, so the file cannot be read.
            File.WriteAllText(file, "<Settings><Window><Width Type=\"Int32\">12</Width>");

            var store = new SettingStore(file);
            // The store is expected to move the unreadable file aside: the original path is gone
            // and app.setbad001 holds the same text.
            Assert.False(File.Exists(file));
            Assert.Equal("<Settings><Window><Width Type=\"Int32\">12</Width>", File.ReadAllText(Path.Combine(_dir, "app.setbad001")));

            // After the value is saved the store is no longer dirty, and a new store that reads
            // the new file finds 5.
            store.SetValue("Window/Width", 5);
            store.Save();
            Assert.False(store.IsDirty());
            Assert.Equal(5, new SettingStore(file).GetValue<int>("Window/Width", 0));
        }

        [Fact]
        public void TypedValuesRoundTripAndUnchangedStoreIsNotWritten()
        {
            string file = Path.Combine(_dir, "typed.settings");
            var store = new SettingStore(file);
            // A new store that has not changed writes nothing on Save, so the file does not exist
            // yet.
            store.Save();
            Assert.False(File.Exists(file));

            var when = new DateTime(2026, 12, 13, 10, 30, 0);
            store.SetValue("Run/When", when);
            store.SetValue("Run/Rate", 1.5);
            // The null character is expected to be dropped, while the angle brackets survive, so
            // the value reads back as "ab<c>".
            store.SetValue("Run/Text", "a\0b<c>");
            store.Save();

            var read = new SettingStore(file);
            Assert.Equal(when, read.GetValue<DateTime>("Run/When", DateTime.MinValue));
            Assert.Equal(1.5, read.GetValue<double>("Run/Rate", 0));
            Assert.Equal("ab<c>", read.GetValue<string>("Run/Text", null));
        }

        [Fact]
        public void AnEmptyBranchDoesNotSwallowTheSettingsSavedAfterIt()
        {
            string file = Path.Combine(_dir, "empty.settings");
            var store = new SettingStore(file);
            // AddPath creates a branch that holds no value. Width is set after it at the top level
            // and must still read back after the save.
            store.AddPath("View/Position");
            store.SetValue("Width", 5);
            store.Save();

            Assert.Equal(5, new SettingStore(file).GetValue<int>("Width", 0));
        }

        [Fact]
        public void TimeSpanIsWrittenWithItsDaysAndThreeDigitMilliseconds()
        {
            var builder = new LogMessageBuilder(MessageType.Information);
            // 1 day, 2 h, 3 min, 4 s, 5 ms. The day is folded into the hours (24 + 2 = 26), and
            // the milliseconds are padded to three digits: 26:03:04.005.
            builder.Write(new TimeSpan(1, 2, 3, 4, 5));

            Assert.Equal("26:03:04.005", builder.ToLogMessage().Message);
        }

        [Fact]
        public void BranchCannotTakeAValueAndWrongTypeGivesDefault()
        {
            var store = new SettingStore(Path.Combine(_dir, "branch.settings"));
            store.SetValue("A/B", 1);

            // Once A/B holds a value, A is a branch, so giving A a value of its own throws.
            Assert.Throws<ArgumentException>(() => store.SetValue("A", 2));
            // A/B holds an int, so asking for it as a string returns the default "x" and does not
            // throw.
            Assert.Equal("x", store.GetValue<string>("A/B", "x"));
        }

        /// <summary>
        /// Records the type that each write was delivered with (mtOut). This can be narrower than
        /// the message's own type.
        /// </summary>
        private class RecordingSink : LogSink
        {
            public readonly List<MessageType> Seen = new List<MessageType>();
            public RecordingSink(MessageType filter) : base(filter) { }
            public override void WriteMessage(LogMessage lmMessage, MessageType mtOut) { Seen.Add(mtOut); }
        }

        /// <summary>
        /// Accepts every type and throws on every write. The test expects the target to go on
        /// delivering to the sinks added after it.
        /// </summary>
        private class FailingSink : LogSink
        {
            public FailingSink() : base(MessageType.All) { }
            public override void WriteMessage(LogMessage lmMessage, MessageType mtOut) { throw new IOException(); }
        }

        [Fact]
        public void SinksReceiveOnlyTheTypesTheirFilterTakes()
        {
            var target = new TargetSinkMulti();
            var errors = new RecordingSink(MessageType.Diverse);
            var info = new RecordingSink(MessageType.Action);
            var failing = new FailingSink();
            target.Sinks.Add(failing);
            target.Sinks.Add(errors);
            target.Sinks.Add(info);

            target.Write(new LogMessage("src", "cat", AdditionalInfo.None, MessageType.Error, "e"));
            target.Write(new LogMessage("src", "cat", AdditionalInfo.None, MessageType.Warning | MessageType.Activity, "w"));
            target.Write(new LogMessage("src", "cat", AdditionalInfo.None, MessageType.Verbose, "v"));
            // The Diverse filter passes Error and Warning. The Warning|Activity message reaches
            // this sink as Warning only, and the Verbose message does not reach it. The Action
            // filter on info lets only Activity through from that same message.
            Assert.Equal(new List<MessageType> { MessageType.Error, MessageType.Warning }, errors.Seen);
            Assert.Equal(new List<MessageType> { MessageType.Activity }, info.Seen);

            // Only info, with its Action filter, is left. The target's combined filter therefore
            // drops Error completely (None) and cuts Activity|Error down to Activity.
            target.Sinks.Remove(failing, true);
            target.Sinks.Remove(errors, true);
            Assert.Equal(MessageType.None, target.FilterType(MessageType.Error));
            Assert.Equal(MessageType.Activity, target.FilterType(MessageType.Activity | MessageType.Error));
        }
    }
}
