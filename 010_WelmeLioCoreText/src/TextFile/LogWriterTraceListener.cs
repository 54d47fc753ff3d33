/*
 * Routes trace output to a LogWriter and passes the listener's current indent level with each
 * write.
 */
using System.Security;
using System.Diagnostics;
using System.Security.Permissions;

namespace WelmeLio.Core.Text.TextFile
{
    public class LogWriterTraceListener : TraceListener
    {
        private LogWriter lwOutput = null;

        public LogWriterTraceListener(LogWriter lwOutput) { this.lwOutput = lwOutput; }

        public override void Write(string s)
        {
            if (lwOutput != null)
                lwOutput.Write(s, IndentLevel);
        }

        public override void WriteLine(string s)
        {
            if (lwOutput != null)
                lwOutput.WriteLine(s, IndentLevel);
        }

        public override void Flush()
        {
            if (lwOutput != null)
                lwOutput.Flush();
        }

        public override void Close()
        {
            if (lwOutput != null)
            {
                lwOutput.Close();
                // Dropping the writer after closing makes later writes, flushes and closes do
                // nothing.
                lwOutput = null;
            }
        }

    }
}
