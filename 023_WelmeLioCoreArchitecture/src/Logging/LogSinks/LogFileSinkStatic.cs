#region [ Using Directives ]

using System;
using System.IO;
using System.Linq;
using System.Threading;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.Logging.Formater;

#endregion

namespace WelmeLio.Core.Architecture.Logging.LogSinks
{
  #region [ Class : LogFileSinkStatic ]

  /// <summary>
  /// Opens, appends to and closes a dated file for every message, so the file is only held while a
  /// write is in progress.
  /// </summary>
  public class LogFileSinkStatic : LogSink
  {
    // This lock is used to protect the I/O. Disk I/O in this class is based on an append
    // strategy, it is permissible to have one log pointing an append to the end of the file.
    private readonly object _objLock = new object();

    #region [ Public Functions ]

    public LogFileSinkStatic(MessageType mtFilter, AdditionalInfo aiExtraInfo,
      string strDirectory, string strStub)
      : base(mtFilter, aiExtraInfo)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _periodicFileName = new PeriodicFileName(strDirectory, strStub);
    } // end public function LogFileSinkStatic

    public LogFileSinkStatic(MessageType mtFilter,
      string strDirectory, string strStub)
      : base(mtFilter)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _periodicFileName = new PeriodicFileName(strDirectory, strStub);
    } // end public function LogFileSinkStatic

    public LogFileSinkStatic(MessageType mtFilter, AdditionalInfo aiExtraInfo, string strDirectory)
      : base(mtFilter, aiExtraInfo)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _periodicFileName = new PeriodicFileName(strDirectory);
    } // end public function LogFileSinkStatic

    public LogFileSinkStatic(MessageType mtFilter, string strDirectory)
      : base(mtFilter)
    {
      _tfhFormatter = new TextFormaterHorizontal(ExtraInfoProcessor);
      _periodicFileName = new PeriodicFileName(strDirectory);
    } // end public function LogFileSinkStatic

    /// <summary>
    /// Perforsm the actual disposal for this object.
    /// </summary>
    /// <param name="bDisposing">Flag indicating if a Dispose was called on this object.</param>
    protected override void DisposeObject(Boolean bDisposing)
    {
      base.DisposeObject(bDisposing);
    } // end protected function DisposeObject


    public override void WriteMessage(LogMessage lmMessage, MessageType mtOut)
    {
      // Lock the area of disk using standard MUTEX over the IO.
      lock ( _objLock )
      {
        String strName;
        // A write is tried at most five times, 50 ms apart, before the message is dropped.
        Int32 intLoopCount = 5;

        while ( intLoopCount > 0 )
        {
          try
          {
            // The name is rebuilt on each try, so a write that crosses a rotation boundary goes to
            // the new file.
            strName = _periodicFileName.MakeFileName();
            String strDir = _periodicFileName.MakeDirectoryName(false);
            // CreateDirectory does nothing if the folder already exists, so it can run on every
            // write.
            Directory.CreateDirectory(strDir);
            using ( FileStream fsDiskFile = new FileStream(
              strDir + "\\" + strName,
              FileMode.Append,
              FileAccess.Write,
              FileShare.Read) )

            using ( StreamWriter swTarget = new StreamWriter(fsDiskFile) )
            {
              _tfhFormatter.OpenMessage(lmMessage, MakeExtraInfo(AdditionalInfo.None));
              _tfhFormatter.WriteLine(lmMessage);
              _tfhFormatter.CloseMessage(true);
              _tfhFormatter.OutputBuffer(swTarget);

              swTarget.WriteLine();
              swTarget.Flush();
              // Leaving the loop with intLoopCount still above zero is how success is recorded
              // below.
              break;
            }
          }
          catch ( Exception )
          {
            // At this point there is nothing that we can do, with the exception of
            // retrying the operation.
            if ( _intRetryLoad > 20 )
            {
              // After more than 20 failed messages in a row, each later message gets one try with
              // no sleep, so a dead disk does not stall every caller for 250 ms.
              intLoopCount = 0;
            }
            else
            {
              Thread.Sleep(50);
              intLoopCount--;
            }
          }
        }

        if ( intLoopCount > 0 )
        {
          _intRetryLoad = 0;
        }
        else
        {
          // Counts messages that failed in a row. Any single success resets the count to zero.
          _intRetryLoad++;
        }
      }
    } // end public function WriteMessage

    #endregion

    #region [ Private Data Members ]

    private readonly TextFormaterHorizontal _tfhFormatter;
    private readonly PeriodicFileName _periodicFileName;
    private int _intRetryLoad = 0;

    #endregion

  } // end public class LogFileSinkStatic

  #endregion

} // end namespace WelmeLio.Core.Architecture.Logging.LogSinks
