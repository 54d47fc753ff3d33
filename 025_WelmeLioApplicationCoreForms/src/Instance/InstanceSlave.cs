/*
 * Sends one RemoteCommand as JSON over a running instance's named pipe and returns true once it
 * has been written.
 */
using System;
using System.IO.Pipes;
using System.Text;
using WelmeLio.Core.Text;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace WelmeLio.ApplicationCore.Forms.Instance
  {
  internal class InstanceSlave
    {
    public static bool SendMasterCommand(String strInstanceName, RemoteCommand remoteCommand)
      {
      // Makes up to 100 attempts, each waiting 100 ms to connect and then 250 ms before the next,
      // so false comes after about 35 seconds.
      for (int iRetry = 100; iRetry > 0; iRetry--)
        {
        try
          {
          using (NamedPipeClientStream namedPipe = new NamedPipeClientStream(".", strInstanceName, PipeDirection.InOut))
            {
            namedPipe.Connect(100);
            if (namedPipe.IsConnected)
              {
              using (System.IO.TextWriter textWriter = new System.IO.StreamWriter(namedPipe, Encoding.UTF8))
                JSON.EncodeTo(remoteCommand, textWriter);

              return (true);
              } // if
            } // using
          }
        catch
        {
        }
        System.Threading.Thread.Sleep(250);
        } // for

      return (false);
      }
    }
  }
