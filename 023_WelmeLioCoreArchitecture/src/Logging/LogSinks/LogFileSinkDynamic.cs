/*
 * A log sink that passes each message through a horizontal text formatter and hands the finished
 * text to a LogFile. Constructors either take a LogFile from the caller, which the sink does not
 * own, or create one from a directory, a stub or defaults and mark it as owned. Disposal closes
 * only an owned file, then drops the reference before base disposal runs. Each write reuses the
 * one formatter instance in a fixed sequence: open, write line, close.
 */
#region [ Using Directives ]

using System;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.Logging.Formater;

#endregion

namespace WelmeLio.Core.Architecture.Logging.LogSinks
{
  #region [ Class : LogFileSinkDynamic ]

  public class LogFileSinkDynamic : LogSink
  {
    #region [ Public Functions ]

    /// <summary>
    /// Uses the caller's LogFile; _bOwnLog stays false so disposal leaves that file open for its
    /// owner.
    /// </summary>
    public LogFileSinkDynamic(MessageType mtFilter, AdditionalInfo aiExtraInfo, LogFile lfOutput)
      : base(mtFilter, aiExtraInfo)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _lfOutput = lfOutput;
    } // end public function LogFileSinkDynamic

    public LogFileSinkDynamic(MessageType mtFilter, LogFile lfOutput)
      : base(mtFilter)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _lfOutput = lfOutput;
    } // end public function LogFileSinkDynamic

    /// <summary>
    /// This constructor and each one below creates its own LogFile and sets _bOwnLog, so
    /// DisposeObject will close it.
    /// </summary>
    public LogFileSinkDynamic(MessageType mtFilter, AdditionalInfo aiExtraInfo,
      string strDirectory, string strStub)
      : base(mtFilter, aiExtraInfo)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _lfOutput = new LogFile(strDirectory, strStub);
      _bOwnLog = true;
    } // end public function LogFileSinkDynamic

    public LogFileSinkDynamic(MessageType mtFilter,
      string strDirectory, string strStub)
      : base(mtFilter)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _lfOutput = new LogFile(strDirectory, strStub);
      _bOwnLog = true;
    } // end public function LogFileSinkDynamic

    public LogFileSinkDynamic(MessageType mtFilter, AdditionalInfo aiExtraInfo, string strDirectory)
      : base(mtFilter, aiExtraInfo)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _lfOutput = new LogFile(strDirectory);
      _bOwnLog = true;
    } // end public function LogFileSinkDynamic

    public LogFileSinkDynamic(MessageType mtFilter, string strDirectory)
      : base(mtFilter)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _lfOutput = new LogFile(strDirectory);
      _bOwnLog = true;
    } // end public function LogFileSinkDynamic

    public LogFileSinkDynamic(MessageType mtFilter, AdditionalInfo aiExtraInfo)
      : base(mtFilter, aiExtraInfo)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _lfOutput = new LogFile();
      _bOwnLog = true;
    } // end public function LogFileSinkDynamic

    public LogFileSinkDynamic(MessageType mtFilter)
      : base(mtFilter)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _lfOutput = new LogFile();
      _bOwnLog = true;
    } // end public function LogFileSinkDynamic


    /// <summary>
    /// Perforsm the actual disposal for this object.
    /// </summary>
    /// <param name="bDisposing">Flag indicating if a Dispose was called on this object.</param>
    protected override void DisposeObject(Boolean bDisposing)
    {
      // Both fields are cleared after the optional close, so a repeated dispose skips this block
      // instead of closing the file twice.
      if ( _lfOutput != null )
      {
        if ( _bOwnLog == true )
        {
          _lfOutput.Close();
        }
        _lfOutput = null;
        _bOwnLog = false;
      }

      base.DisposeObject(bDisposing);
    } // end protected function DisposeObject


    public override void WriteMessage(LogMessage lmMessage, MessageType mtOut)
    {
      // Open must come first and CloseMessage last, here with the call stack included, before the
      // formatter is passed to the LogFile to write out the completed message.
      _tfhFormatter.OpenMessage(lmMessage, MakeExtraInfo(AdditionalInfo.None));
      _tfhFormatter.WriteLine(lmMessage);
      _tfhFormatter.CloseMessage(true);

      _lfOutput.Write(_tfhFormatter);
    } // end public function WriteMessage

    #endregion

    #region [ Private Data Members ]

    private readonly TextFormaterHorizontal _tfhFormatter;
    /// <summary>
    /// True only when this sink created _lfOutput and so is responsible for closing it.
    /// </summary>
    private Boolean _bOwnLog = false;
    private LogFile _lfOutput;

    #endregion

  } // end public class LogFileSinkDynamic

  #endregion

} // end namespace WelmeLio.Core.Architecture.Logging.LogSinks
