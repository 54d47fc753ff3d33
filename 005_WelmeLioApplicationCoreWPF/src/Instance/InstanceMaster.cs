/*
 * Listens on a named pipe for commands from other processes and hands each one to the running
 * instance. The constructor starts a background thread that loops: create a pipe server, block
 * until a client connects, read the whole stream as UTF-8 JSON into a RemoteCommand, pass it to
 * StartNewInstance, then dispose the pipe. Close clears the running flag and connects a throwaway
 * client so the blocked wait returns. _syncLock guards the thread and pipe fields that both
 * threads touch.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

using JSON = WelmeLio.Core.Text.SerialObject.SerialJSON.JSON;

namespace WelmeLio.ApplicationCore.WPF.Instance
{
    internal class InstanceMaster
    {
        private readonly object _syncLock = new object();
        private readonly string _strServerName = string.Empty;
        private readonly IRunningInstance _iriMaster = null;

        private Thread _threadServer = null;
        private NamedPipeServerStream _namedPipeServer = null;
        private bool _bRunning = false;

        public InstanceMaster(string strServerName, IRunningInstance iriMaster)
        {
            _strServerName = strServerName;
            _iriMaster = iriMaster;

            Start();
        }

        public void Close()
        {
            Stop();
        }

        private void Start()
        {
            _bRunning = true;

            lock (_syncLock)
            {
                if (_threadServer == null)
                {
                    _threadServer = new Thread(ServerThread);
                    _threadServer.Start();
                }
            }
        }

        private void Stop()
        {
            _bRunning = false;

            lock (_syncLock)
            {
                if (_threadServer == null)
                    return;
            }

            KillPipe(true);

            // Retried every 50 ms because the server thread may create a fresh pipe after the
            // first KillPipe, which would leave it blocked in WaitForConnection again.
            while (!_threadServer.Join(50))
            {
                KillPipe(true);
            }

            lock (_syncLock)
            {
                _threadServer = null;
            }
        }

        private void ServerThread()
        {
            while (_bRunning)
            {
                try
                {
                    lock (_syncLock)
                    {
                        _namedPipeServer = new NamedPipeServerStream(_strServerName, PipeDirection.InOut);
                    }

                    // Blocks outside the lock so KillPipe can connect to or close this pipe;
                    // closing it here throws, and the catch below swallows that.
                    _namedPipeServer.WaitForConnection();

                    // False when the connection came from the dummy client in KillPipe, so nothing
                    // is read.
                    if (_bRunning)
                    {
                        RemoteCommand rcTemp;

                        using (TextReader tr = new StreamReader(_namedPipeServer, Encoding.UTF8, true))
                        {
                            // ReadToEnd returns only after the client closes its end, so each
                            // connection yields one command.
                            rcTemp = JSON.Decode<RemoteCommand>(tr.ReadToEnd());
                        }

                        _iriMaster.StartNewInstance(rcTemp);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    KillPipe(false);
                }
            }
        }

        private void KillPipe(bool bUseDummyClient)
        {
            lock (_syncLock)
            {
                if (bUseDummyClient == true)
                {
                    try
                    {
                        // A zero timeout makes a single connection attempt; if no server is
                        // listening, the exception is ignored.
                        using (NamedPipeClientStream npcsTemp = new NamedPipeClientStream(".", _strServerName, PipeDirection.InOut))
                            npcsTemp.Connect(0);
                    }
                    catch (Exception)
                    {
                    }                   
                }

                if (_namedPipeServer != null)
                {
                    _namedPipeServer.Close();
                    _namedPipeServer.Dispose();
                    _namedPipeServer = null;
                }
            }
        }

    }
}
