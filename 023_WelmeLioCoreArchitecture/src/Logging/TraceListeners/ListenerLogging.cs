using System.Diagnostics;
using System.Text;
using WelmeLio.Core.Architecture.Logging.Components;

namespace WelmeLio.Core.Architecture.Logging.TraceListeners
{
    /// <summary>
    /// Listener adapter for Trace and Debug output.
    /// </summary>
    public class ListenerLogging
        : TraceListener
    {
        #region Constructors
        /// <summary>
        /// Helper contructor.
        /// </summary>
        public ListenerLogging()
        {
            // Indentation is switched off because each line becomes its own LogMessage, and
            // Logging does not carry indent text.
            NeedIndent = false;
        }
        #endregion

        #region Public Properties
        /// <summary>Flag showing that this filter is thread-safe.</summary>
        /// <value>True if each function is synchronized.</value>
        public override bool IsThreadSafe
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Standard write processer for trace data. Routes data to an internal buffer. Is slightly different then the <see cref="OutputFormater"/> object.
        /// </summary>
        /// <param name="message">Data to be written.</param>
        public override void Write(string message)
        {
            // A write without a category clears any category remembered from an earlier write on
            // the same line.
            _strLastCategory = string.Empty;
            _sbBuffer.Append(message);
        }

        /// <summary>
        /// Standard write processer for trace data. Routes data to an internal buffer. Is slightly different then the <see cref="OutputFormater"/> object.
        /// </summary>
        /// <param name="message">Data to be written.</param>
        /// <param name="category">Passed into buffer for internal processing.</param>
        public override void Write(string message, string category)
        {
            _strLastCategory = category;
            _sbBuffer.Append(message);
        }

        /// <summary>
        /// Standard write processer for trace data. Routes data to an internal buffer flushed to <see cref="LogMessage"/> class when called.
        /// </summary>
        /// <param name="message">Data to be written.</param>
        public override void WriteLine(string message)
        {
            _sbBuffer.Append(message);
            // If the buffer is still empty after appending, the call sends nothing. An empty
            // WriteLine therefore produces no log entry.
            if (_sbBuffer.Length > 0)
            {

                // The message is still filtered by Logging, so DebugTrace must pass both the
                // master filter and the sink filter, or the line is dropped. The buffer is cleared
                // in either case.
                Logging.Write(_sbBuffer.ToString(), MessageType.DebugTrace);

                // Flush Cache
                _sbBuffer.Length = 0;
                _strLastCategory = string.Empty;
            }
        }

        /// <summary>
        /// Standard write processer for trace data. Routes data to an internal buffer flushed to <see cref="LogMessage"/> class when called.
        /// </summary>
        /// <param name="message">Data to be written.</param>
        /// <param name="category">Passed to the <see cref="LogMessage"/> as sub-area routing information.</param>
        public override void WriteLine(string message, string category)
        {
            _sbBuffer.Append(message);
            if (_sbBuffer.Length > 0)
            {

                Logging.Write(_sbBuffer.ToString(), category, MessageType.DebugTrace);

                // Flush Cache
                _sbBuffer.Length = 0;
                _strLastCategory = string.Empty;
            }
        }

        /// <summary>
        /// Standard handler.
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // These overrides only forward to the base class, which formats the event and then
            // reaches WriteLine above.
            base.TraceEvent(eventCache, source, eventType, id, message);
        }

        /// <summary>
        /// Standard handler.
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            base.TraceEvent(eventCache, source, eventType, id, format, args);
        }

        /// <summary>
        /// Standard handler.
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            base.TraceEvent(eventCache, source, eventType, id);
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Helper method to add the filter object to the Trace listeners. Redirection of output from Trace to <see cref="LogMessage"/>.
        /// </summary>
        /// <returns><see cref="ListenerLogging"/> filter object.</returns>
        public static ListenerLogging AddListener()
        {
            // This listener sends Trace output back into Logging. Adding it alongside a sink that
            // writes to Trace would feed each line back in again.
            ListenerLogging tllfNew = new ListenerLogging();

            Trace.Listeners.Add(tllfNew);
            return tllfNew;
        }

        /// <summary>
        /// Helper method to remove the filter object from the Trace listeners.
        /// </summary>
        /// <param name="tllfRemove"><see cref="ListenerLogging"/> filter object to be removed.</param>
        public static void RemoveListener(ListenerLogging tllfRemove)
        {
            Trace.Listeners.Remove(tllfRemove);
        }
        #endregion

        #region Private Attributes
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private string _strLastCategory = string.Empty;
        #endregion
    }
}
