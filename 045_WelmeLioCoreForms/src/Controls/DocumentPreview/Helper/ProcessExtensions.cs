using System.Diagnostics;
using System.Management;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview.Helper
{
    /// <summary>
    /// Process queries the helpers need.
    /// </summary>
    public static class ProcessExtensions
    {
        /// <summary>
        /// The process that started this one, read from WMI (Win32_Process.ParentProcessId).
        /// </summary>
        public static Process Parent(this Process process)
        {
            using (ManagementObject mo = new ManagementObject("win32_process.handle='" + process.Id + "'"))
            {
                mo.Get();
                return Process.GetProcessById((int)(uint)mo["ParentProcessId"]);
            }
        }
    }
}
