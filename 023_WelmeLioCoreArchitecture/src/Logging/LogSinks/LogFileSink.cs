/*
 * Formats each log message with a TextFormaterHorizontal and hands that formatter, which holds the
 * finished text, to a LogFile supplied by the caller.
 */
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.Logging.Formater;
using WelmeLio.Core.Architecture.Logging.Interface;

namespace WelmeLio.Core.Architecture.Logging.LogSinks
{
    public class LogFileSink : LogSink
    {
        private readonly TextFormaterHorizontal _tfhFormatter;
        /// <summary>
        /// Supplied by the caller and never disposed by this class, so its owner must close it.
        /// </summary>
        private readonly LogFile _lfOutput;

        public LogFileSink(MessageType mtFilter,
                        LogFile lfOutput)
        : base(mtFilter)
        {
            _tfhFormatter = new TextFormaterHorizontal(this.ExtraInfoProcessor);
            _lfOutput = lfOutput;
        }

        public LogFileSink(MessageType mtFilter,
                        AdditionalInfo aiExtraInfo,
                        LogFile lfOutput)
        : base(mtFilter, aiExtraInfo)
        {
            _tfhFormatter = new TextFormaterHorizontal(this.ExtraInfoProcessor);
            _lfOutput = lfOutput;
        }

        protected override void DisposeObject(bool bDisposing)
        {
            base.DisposeObject(bDisposing);
        }

        #region ILogSink Members
        /// <summary>
        /// Open, write and close must run as one sequence, because the formatter keeps one
        /// message's state and text between these calls.
        /// </summary>
        public override void WriteMessage(LogMessage lmMessage, MessageType mtOut)
        {
            _tfhFormatter.OpenMessage(lmMessage,
                                MakeExtraInfo(AdditionalInfo.None));
            _tfhFormatter.WriteLine(lmMessage);
            _tfhFormatter.CloseMessage(true);

            // The LogFile receives the whole formatted message at once, including any call stack.
            _lfOutput.Write(_tfhFormatter);
        }
        #endregion ILogSink Members
    }
}
