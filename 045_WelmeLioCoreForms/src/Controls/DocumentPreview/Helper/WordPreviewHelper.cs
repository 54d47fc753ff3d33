/*
 * Sets up a helper for "doc", "docx" and "rtf" files. Startup and Cleanup both kill each running
 * process with the configured name whose Parent() reports a process named svchost.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview.Helper
{
    public class WordPreviewHelper : AppPreviewHelperBase
    {
        public WordPreviewHelper()
        {
            ProcessName = "WORD";            
            // These entries are compared after PreviewAppDescriptionFactory lowercases the
            // extension and strips its dot, so they must stay lowercase and dotless.
            Extensions = new List<string> { "doc","docx","rtf" };
            DoPreviewOnResize = true;
        }

        public override void Startup()
        {
            Process[] originalProcess = Process.GetProcessesByName(ProcessName);
            foreach (Process prozess in originalProcess)
            {
                if (prozess.Parent().ProcessName == "svchost")
                    prozess.Kill();
            }
        }

        public override void Cleanup()
        {
            Process[] originalProcess = Process.GetProcessesByName(ProcessName);
            foreach (Process prozess in originalProcess)
            {
                if (prozess.Parent().ProcessName == "svchost")
                    prozess.Kill();
            }
        }
    }
}
