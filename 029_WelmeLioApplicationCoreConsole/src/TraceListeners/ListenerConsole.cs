/*
 * Routes System.Diagnostics.Trace output to the console through an OutputFormater. Write calls
 * only pass text to the formatter, and each WriteLine writes the formatter's buffer to Console.Out
 * followed by a newline. AddListener and RemoveListener register and unregister an instance with
 * Trace.Listeners.
 */
using System.Diagnostics;

using WelmeLio.Core.Architecture.Logging.Direct.Listener;


namespace WelmeLio.ApplicationCore.Console.TraceListeners
{
    public class ListenerConsole : TraceListener
    {
        private readonly OutputFormater _tfsFormatter = new OutputFormater();

        public ListenerConsole()
        {
            NeedIndent = true;
        }

        public override bool IsThreadSafe => true;

        public override void Write(string message)
        {
            _tfsFormatter.Write(message);
        }

        public override void Write(string message, string category)
        {
            _tfsFormatter.Write(message, category);
        }

        public override void WriteLine(string message)
        {
            _tfsFormatter.WriteLine(message);
            // Console output is produced only here, not by the Write overloads.
            _tfsFormatter.OutputBuffer(System.Console.Out);
            System.Console.WriteLine();
        }

        protected override void WriteIndent()
        {
            // Passes Trace's indent level to the formatter rather than writing indent characters
            // itself.
            _tfsFormatter.IndentLevel = IndentLevel;
        }

        public static ListenerConsole AddListener()
        {
            ListenerConsole tlcRet = new ListenerConsole();
            Trace.Listeners.Add(tlcRet);
            return tlcRet;
        }

        public static void RemoveListener(ListenerConsole tllfRemove)
        {
            Trace.Listeners.Remove(tllfRemove);
        }


    }
}
