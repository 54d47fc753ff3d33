using System.Diagnostics;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Formater;

namespace WelmeLio.Core.Architecture.Logging.TraceListeners
{
    /// <summary>
    /// Listner riading into the <see cref="LogFile"/> structure.
    /// </summary>
    public class ListenerLogFile
        : TraceListener
    {
        #region Contsructors
        /// <summary>
        /// Create our filter class. 
        /// </summary>
        /// <param name="lfOutput"><see cref="LogFile"/> destination.</param>
        public ListenerLogFile(LogFile lfOutput)
        {
            _lfOutput = lfOutput;
            // Setting NeedIndent to true makes TraceListener call WriteIndent before the next
            // write. That call copies IndentLevel into the formatter.
            NeedIndent = true;
        }
        #endregion

        #region Public Properties

        /// <summary>Flag showing that this filter is thread-safe.</summary>
        /// <value>True if each function is synchronized.</value>
        public override bool IsThreadSafe
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Standard write processer for trace data. Routes data to the formater object.
        /// </summary>
        /// <param name="message">Data to be written.</param>
        public override void Write(string message)
        {
            lock (_oLock)
            {
                _tfsFormater.Write(message);
            }
        }

        /// <summary>
        /// Standard write processer for trace data. Routes data to the formater object.
        /// </summary>
        /// <param name="message">Data to be written.</param>
        /// <param name="category">category line.</param>
        public override void Write(string message, string category)
        {
            lock (_oLock)
            {
                _tfsFormater.Write(message, category);
            }
        }

        /// <summary>
        /// Standard write processer for trace data. Routes data to the formater object. When the data comes complete line by line flushes the output to the <see cref="LogFile"/> object.
        /// </summary>
        /// <param name="message">Data to be written.</param>
        public override void WriteLine(string message)
        {
            // WriteLine closes the current line before the buffer is handed to the LogFile.
            // Without that, the last line would stay open and the next write would continue it
            // without a timestamp.
            lock (_oLock)
            {
                _tfsFormater.WriteLine(message);

                _lfOutput.Write(_tfsFormater);
            }
        }

        /// <summary>
        /// <see cref="OutputFormater"/> tracks its own indentation. Helper method to bridg the gap.
        /// </summary>
        protected override void WriteIndent()
        {
            lock (_oLock)
            {
                _tfsFormater.IndentLevel = this.IndentLevel;
            }
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Helper method to add the filter object to the Trace listeners. Redirection of output from Trace to <see cref="LogFile"/>.
        /// </summary>
        /// <param name="lfOutput"><see cref="LogFile"/> destination.</param>
        /// <returns><see cref="ListenerLogFile"/> filter object.</returns>
        public static ListenerLogFile AddListener(LogFile lfOutput)
        {
            // The listener is added to the global Trace.Listeners, so it receives Trace output
            // from the whole application domain until it is removed.
            ListenerLogFile tllfNew = new ListenerLogFile(lfOutput);

            Trace.Listeners.Add(tllfNew);
            return tllfNew;
        }

        /// <summary>
        /// Helper method to remove the filter object from the Trace listeners.
        /// </summary>
        /// <param name="tllfRemove"><see cref="ListenerLogFile"/> filter object to be removed.</param>
        public static void RemoveListener(ListenerLogFile tllfRemove)
        {
            Trace.Listeners.Remove(tllfRemove);
        }
        #endregion

        #region Privates Attributes

        private readonly LogFile _lfOutput;
        private OutputFormater _tfsFormater = new OutputFormater();
        private readonly object _oLock = new object();
        #endregion
    }
}
