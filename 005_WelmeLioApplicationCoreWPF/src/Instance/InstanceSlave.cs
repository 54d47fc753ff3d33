/*
 * Client side of the pipe exchange: builds a pipe name from the entry assembly's name, and sends a
 * RemoteCommand as UTF-8 JSON through a named pipe on the local machine to whichever process is
 * listening there.
 */
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;

using JSON = WelmeLio.Core.Text.SerialObject.SerialJSON.JSON;

namespace WelmeLio.ApplicationCore.WPF.Instance
{
    public static class InstanceSlave
    {
        public static string MakeCurrentApplicationID()
        {
            return MakeApplicationID(GetAppName());
        }

        public static string MakeApplicationID(string instanceName)
        {
            // For example, "Notes" gives "-WelmeLio-InstID-Notes-".
            return "-WelmeLio-InstID-" + instanceName + "-";
        }

        public static void SendMasterCommand(string strInstanceName, RemoteCommand remoteCommand)
        {
            using (NamedPipeClientStream npcsTemp = new NamedPipeClientStream(".", strInstanceName, PipeDirection.InOut))
            {
                // Waits up to 1000 ms for a server; if none accepts in time, Connect throws and
                // the caller sees the failure.
                npcsTemp.Connect(1000);

                if (npcsTemp.IsConnected == true)
                {
                    // Disposing the writer flushes the JSON and closes the pipe, which lets the
                    // reader's ReadToEnd finish.
                    using (TextWriter tw = new StreamWriter(npcsTemp, Encoding.UTF8))
                    {
                        tw.Write(JSON.Encode(remoteCommand));
                    }
                }
            }
        }

        private static string GetAppName()
        {
            string strName = string.Empty;
            // GetEntryAssembly can return null, in which case the ID is built from an empty name.
            Assembly assemblyCurrent = Assembly.GetEntryAssembly();

            if (assemblyCurrent != null)
            {
                AssemblyName an = assemblyCurrent.GetName();

                strName = an.Name;
            }

            return strName;
        }
    }
}
