/*
 * Runs a background thread that serves a named pipe and reads one JSON-encoded RemoteCommand per
 * client connection, passing it to the running instance. The constructor starts the thread and
 * Close stops it. The pipe field is shared by the server thread and Stop under a lock, and a new
 * pipe is created for each connection.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.IO.Pipes;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Text;

namespace WelmeLio.ApplicationCore.Forms.Instance
  {
  internal class InstanceMaster
    {
    private readonly IRunningInstance _iriMaster;
    private          Thread           _threadServer;
    private          NamedPipeServerStream _namedPipeServer;
    /// <summary>
    /// The server thread reads this flag without the lock. Stop clears it first, so the loop exits
    /// after its current pass.
    /// </summary>
    private          bool             _bRunning;
    private readonly object           _objLock   = new object();
    private readonly String           _strServerName = String.Empty;

    public InstanceMaster(String strServerName, IRunningInstance iriMaster)
      {
      _strServerName = strServerName;
      _iriMaster     = iriMaster;
      Start();
      } // InstanceMaster

    public void Close()
      {
      Stop();
      } // Close

    private void Start()
      {
      _bRunning = true;
      lock (_objLock)
        {
        if (_threadServer == null)
          {
          _threadServer = new Thread(ServerThread);
          _threadServer.Start();
          } // if
        } // lock
      } // Start

    private void Stop()
      {
      _bRunning = false;
      lock (_objLock)
        {
        if (_threadServer == null)
          return;
        } // lock

      // The server thread blocks in WaitForConnection, so a dummy client connects to release it.
      // This repeats every 50 ms until the thread ends, in case a new pipe was being created.
      KillPipe(true);
      while (!_threadServer.Join(50))
        KillPipe(true);

      lock(_objLock)
        _threadServer = null;
      } // Stop

    private void ServerThread()
      {
      int iErrors = 0;
      while (_bRunning)
        {
        try
          {
          lock (_objLock)
            _namedPipeServer = new NamedPipeServerStream(_strServerName, PipeDirection.InOut);  
          }
        catch (Exception e)
          {
          // Only the first failure to create a pipe is logged; later failures retry quietly every
          // 100 ms.
          if (iErrors == 0)
            AppLog.Output.WriteError("Unable to create pipe", "Remote Command", e);
          iErrors++;
          Thread.Sleep(100);
          } // catch

        try
          {
          if (_namedPipeServer != null)
            {
            _namedPipeServer.WaitForConnection();
            // A connection made after Stop is the dummy client, so nothing is read from it.
            if (_bRunning)
              {

              RemoteCommand remoteCommand;
              using (System.IO.TextReader textReader = new System.IO.StreamReader(_namedPipeServer, Encoding.UTF8, true))
                remoteCommand = JSON.Decode<RemoteCommand>(textReader.ReadToEnd());
              int iTries = 5;
              // A zero result is retried up to five more times at 100 ms intervals, after which
              // the command is dropped.
              while (_iriMaster.StartNewInstance(remoteCommand) == 0 && iTries > 0)
                {
                Thread.Sleep(100);
                iTries--;
                }
              }// if
            } // if
          }
        catch(Exception e)
          {
          AppLog.Output.WriteError("Unable to process message", "Remote Command", e);
          } // if

        // The pipe is closed after each connection, so the next pass creates a new one.
        KillPipe(false);
        } // while
      } // ServerThread

    private void KillPipe(bool bUseDummyClient)
      {
      lock (_objLock)
        {
        if (bUseDummyClient)
          {
          try
            {
            using (NamedPipeClientStream namedPipe = new NamedPipeClientStream(".", _strServerName, PipeDirection.InOut))
              {
              namedPipe.Connect(0);
              } // using
            }
          catch (Exception)
            { // Pipe has been taken down
            }
          }
        if (_namedPipeServer != null)
          {
          _namedPipeServer.Close();
          _namedPipeServer.Dispose();
          _namedPipeServer = null;
          } // if
        } // lock
      } // KillPipe

    } // InstanceMaster
  }
