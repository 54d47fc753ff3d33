/*
 * Tests for the mediator's message delivery, a monitored task's Age after it runs, and the
 * settings store writing and reading values by path. Both mediator tests use the static
 * Mediator.Messenger and unregister every recipient they registered before they end. This keeps
 * their handlers out of any later send.
 */
using System;
using System.IO;
using System.Threading;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Settings;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.Architecture.Threading.Background;
using Xunit;

namespace Foundation.Tests
{
    public class ArchitectureTests
    {
        /// <summary>
        /// Each handler adds Value to its own tally. Values of 1, 10, 100 and 1000 therefore show
        /// in the totals which send reached which recipient.
        /// </summary>
        private class Ping : IParameter
        {
            public int Value;
        }

        [Fact]
        public void Mediator_delivers_to_subscribers_honours_sender_filter_and_unregister()
        {
            var mediator = Mediator.Messenger;
            var sender = new object();
            var other = new object();
            var a = new object();
            var b = new object();
            int seenA = 0, seenB = 0;

            mediator.Register<Ping>(a, (s, m) => { seenA += m.Value; return true; });
            // Registered with sender as a filter, so b receives messages from sender only.
            mediator.Register<Ping>(b, (s, m) => { seenB += m.Value; return true; }, sender);

            Assert.Equal(2, mediator.SendAll(sender, new Ping { Value = 1 }));
            Assert.Equal(1, mediator.SendAll(other, new Ping { Value = 10 }));
            // The newest recipient gets the first chance in SendOne.
            Assert.True(mediator.SendOne(sender, new Ping { Value = 100 }));
            Assert.True(mediator.SendOne(other, new Ping { Value = 1000 }));
            // SendAll from sender reaches a and b (a=1, b=1). SendAll from other reaches only a
            // (a=11). SendOne from sender goes to b, the newer recipient (b=101). SendOne from
            // other can only reach a (a=1011).
            Assert.Equal(1011, seenA);
            Assert.Equal(101, seenB);

            mediator.UnRegister(a);
            mediator.UnRegister(b);
            // With both recipients unregistered nobody takes the message, so SendOne returns
            // false.
            Assert.False(mediator.SendOne(sender, new Ping { Value = 1 }));
        }

        private class Pong : IParameter
        {
        }

        [Fact]
        public void Mediator_SendAll_reaches_every_receiver_when_one_unregisters_itself()
        {
            var mediator = Mediator.Messenger;
            var first = new object();
            var second = new object();
            int calls = 0;

            mediator.Register<Pong>(second, (s, m) => { calls++; return true; });
            // first unregisters itself while it handles the message. SendAll must still reach
            // second and count two deliveries.
            mediator.Register<Pong>(first, (s, m) => { calls++; mediator.UnRegister(first); return true; });

            Assert.Equal(2, mediator.SendAll(this, new Pong()));
            Assert.Equal(2, calls);
            mediator.UnRegister(second);
        }

        /// <summary>
        /// Reports progress once during its run, which gives the monitor a change to measure Age
        /// from.
        /// </summary>
        private class Step : TaskMonitored
        {
            protected override void ExecuteTask(WelmeLio.Core.Architecture.Threading.Background.IMonitor monitor) { monitor.UpdateProgress(1); }
        }

        [Fact]
        public void Monitor_Age_counts_from_the_last_change()
        {
            var task = new Step();
            // The sleep puts at least 300 ms between creating the task and running it. An Age
            // counted from creation would be larger than the time the assert allows.
            Thread.Sleep(300);
            DateTime before = DateTime.Now;
            ((ITask)task).Execute(null, null);
            int age = task.Monitor.Age;

            // Age must fit inside the time since just before Execute, so it is counted from the
            // progress update and not from creation.
            Assert.True(age <= (DateTime.Now - before).TotalMilliseconds, age.ToString());
        }

        [Fact]
        public void SettingStore_saves_and_reads_back_values_by_path()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".settings");
            try
            {
                var store = new SettingStore(file);
                store.SetValue("Window/Width", 640);
                store.SetValue("Window/Title", "Data");
                // Written with a backslash and read at the check below with a forward slash, so
                // the test expects both separators to name the same path.
                store.SetValue(@"Recent\First", true);
                store.Save();
                Assert.True(File.Exists(file));

                var read = new SettingStore(file);
                Assert.Equal(640, read.GetValue<int>("Window/Width", 0));
                Assert.Equal("Data", read.GetValue<string>("Window/Title", null));
                Assert.True(read.GetValue<bool>("Recent/First", false));
                // Height was never set, so the given default of 7 comes back.
                Assert.Equal(7, read.GetValue<int>("Window/Height", 7));
            }
            finally
            {
                // Runs even when an assert fails, so the temporary file is always removed.
                File.Delete(file);
            }
        }
    }
}
