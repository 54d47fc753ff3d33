/*
 * Handles an error handed over by the error handling layer by building one error-level log
 * message, a fixed heading line followed by the exception's details, and writing it to the
 * application log.
 */
using System;
using WelmeLio.ApplicationCore.Boot.Architecture.ErrorHandling;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.ApplicationCore.Common.ErrorHandlers
{
  public class LogWriteCriticalError : IErrorHandler
  {
    void IErrorHandler.ProcessError(Exception expError)
    {
      LogMessageBuilder logMSG;
      
      logMSG = new LogMessageBuilder(MessageType.Error);
      logMSG.WriteLine("A critical application error occured:");
      logMSG.WriteException(expError);

      Logging.Write(logMSG.ToLogMessage(), MessageType.Error);
    } // ProcessError
    
  } // LogWriteCriticalError
} // WelmeLio.ApplicationCore.Common.ErrorHandlers
