/*
 * Renders an exception and its environment as an HTML document through an HtmlDocumentCompiler.
 * Report or EncodedReport triggers one compile, and both properties then read from the same
 * compiler. The compile writes, in order, one table for the exception chain, then a table of
 * process, machine and drive facts, then whatever a subclass writes in Compile. After that come a
 * table of loaded modules and running processes, and finally the tail of the current log file. The
 * report captures the current process when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using WelmeLio.Core.WEB;
using WelmeLio.ApplicationCore.Boot.Extensions;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.Architecture.Logging.Direct;

namespace WelmeLio.ApplicationCore.Boot.ErrorHandlers
{
    public class ErrorReport
    {
        #region Private Fields

        readonly Exception _expError;
        readonly Process _procError;

        /// <summary>
        /// Created on first access of Report or EncodedReport and reused afterwards, so the report
        /// content is fixed after the first read.
        /// </summary>
        HtmlDocumentCompiler _documentCompiler;
        #endregion Private Fields

        #region Constructors/Destructors
        public ErrorReport(Exception expError)
        {
            _expError = expError;
            _procError = Process.GetCurrentProcess();
        }

        #endregion Constructors/Destructors

        #region Public Properties

        /// <summary>
        ///     <para>Gets the error.</para>
        /// </summary>
        public Exception Error
        {
            get
            {
                return _expError;
            }
        }

        /// <summary>
        ///     <para>Gets the rendered report.</para>
        /// </summary>
        public string Report
        {
            get
            {
                // The null check makes compilation happen once, whichever of the two properties is
                // read first.
                if (_documentCompiler == null)
                {
                    _documentCompiler = new HtmlDocumentCompiler();
                    _Compile(_documentCompiler);
                }

                return _documentCompiler.GetBody();
            }
        }

        /// <summary>
        ///     <para>Gets an encoded report.</para>
        /// </summary>
        public string EncodedReport
        {
            get
            {
                if (_documentCompiler == null)
                {
                    _documentCompiler = new HtmlDocumentCompiler();
                    _Compile(_documentCompiler);
                }

                return _documentCompiler.GetEncodedBody(false);
            }
        }

        #endregion Public Properties

        #region Overridables
        /// <summary>
        /// Hook for subclasses. It runs after the environment table closes and before the modules
        /// table opens, so output written here appears between them.
        /// </summary>
        protected virtual void Compile(HtmlDocumentCompiler documentCompiler)
        {
        }

        #endregion Overridables

        #region Rendering Methods
        /// <summary>
        /// Writes a highlighted heading block outside any table, used before the log excerpt.
        /// </summary>
        protected void Report_WriteSection(HtmlDocumentCompiler documentCompiler, string strSectionName)
        {

            documentCompiler.Output.Write(@"<div style=""width: 100%; background-color: #FFFFC0; border: 1px solid #C0C000; padding:2px;"">");
            documentCompiler.Output.Write("<strong>");
            documentCompiler.WriteText(strSectionName);
            documentCompiler.Output.Write("</strong>");
            documentCompiler.Output.WriteLine("</div>");
        }

        protected void Report_WriteTableSection(HtmlDocumentCompiler documentCompiler, string strSectionName)
        {
            documentCompiler.Output.Write("<tr>");
            documentCompiler.Output.Write(@"<td colspan=""2"" style=""background-color: #FFFFC0; border: 1px solid #C0C000; padding:2px;"">");
            documentCompiler.Output.Write("<strong>");
            documentCompiler.WriteText(strSectionName);
            documentCompiler.Output.Write("</strong>");
            documentCompiler.Output.Write("</td>");
            documentCompiler.Output.WriteLine("</tr>");
        }

        /// <summary>
        /// A null or empty value is written as "-". With bRaw set, the value is written as given,
        /// so it must already be valid HTML; otherwise it goes through WriteText.
        /// </summary>
        protected void Report_WriteTableLine(HtmlDocumentCompiler documentCompiler, string strName, string strValue, bool bRaw)
        {
            documentCompiler.Output.Write("<tr>");
            documentCompiler.Output.Write("<td nowrap>");
            documentCompiler.Output.Write("<strong>");
            documentCompiler.WriteText(strName);
            documentCompiler.Output.Write("</strong>");
            documentCompiler.Output.Write("</td>");
            documentCompiler.Output.Write("<td>");
            if (bRaw)
                documentCompiler.Output.Write(string.IsNullOrEmpty(strValue) ? "-" : strValue);
            else
                documentCompiler.WriteText(string.IsNullOrEmpty(strValue) ? "-" : strValue);
            documentCompiler.Output.Write("</td>");
            documentCompiler.Output.WriteLine("</tr>");
        }

        void _Compile(HtmlDocumentCompiler documentCompiler)
        {
            {
                int intErrorCount = 0;
                Exception expCorrent = _expError;

                documentCompiler.TableOpen();

                // Walks the InnerException chain. An exception wrapping one inner exception gives
                // sections "Error Details [0]" for the outer and "Error Details [1]" for the
                // inner.
                while (expCorrent != null)
                {
                    Report_WriteTableSection(documentCompiler, "Error Details [" + intErrorCount.ToString() + "]");
                    Report_WriteError(documentCompiler, expCorrent);

                    expCorrent = expCorrent.InnerException;
                    intErrorCount += 1;
                }

                documentCompiler.TableClose();
            }

            documentCompiler.TableOpen();
            Report_WriteTableSection(documentCompiler, "Application");
            Report_WriteTableLine(documentCompiler, "Process Name", _procError.ProcessName, false);
            Report_WriteTableLine(documentCompiler, "Command Line", Environment.CommandLine, false);

            Report_WriteTableSection(documentCompiler, "Machine");
            Report_WriteTableLine(documentCompiler, "User Name", Environment.UserName, false);
            Report_WriteTableLine(documentCompiler, "User Domain Name", Environment.UserDomainName, false);
            Report_WriteTableLine(documentCompiler, "Machine Name", Environment.MachineName, false);
            Report_WriteTableLine(documentCompiler, "OS Version", Environment.OSVersion.ToString(), false);
            Report_WriteTableLine(documentCompiler, ".NET Version", Environment.Version.ToString(), false);
            Report_WriteTableLine(documentCompiler, "Processors", Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture), false);

            try
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    decimal decPercentFree;

                    // Guards the division. A drive reporting zero total size shows 0.00% free.
                    if (drive.TotalSize > 0)
                    {
                        // For example, 25 GB free of 100 GB gives 0.25 × 100 = 25.00%.
                        decPercentFree = (drive.AvailableFreeSpace / (decimal)drive.TotalSize) * 100;
                    }
                    else
                    {
                        decPercentFree = 0m;
                    }

                    string strDisplay;
                    // Dividing by 1,048,576 converts bytes to megabytes; 2,147,483,648 bytes shows
                    // as 2,048 MB.
                    decimal decFreeMegs = (decimal)drive.AvailableFreeSpace / (1024 * 1024);
                    decimal decTotalMegs = (decimal)drive.TotalSize / (1024 * 1024);

                    strDisplay = string.Format("{0:0.00}% free ({1:N0} MB of {2:N0} MB)", decPercentFree, decFreeMegs, decTotalMegs);

                    Report_WriteTableLine(documentCompiler, string.Format("Drive '{0}' ({1})", drive.Name, drive.DriveType), strDisplay, false);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // An IOException or UnauthorizedAccessException ends the whole loop. Drives
                // already written stay, and this line follows them.
                Report_WriteTableLine(documentCompiler, "Drives", "Failed enumeration", false);
            }

            documentCompiler.TableClose();

            Compile(documentCompiler);

            documentCompiler.TableOpen();
            Report_WriteTableSection(documentCompiler, "Loaded Modules");

            foreach (ProcessModule procModule in _procError.Modules)
            {
                Report_WriteTableLine(documentCompiler, procModule.ModuleName, procModule.FileVersionInfo.FileVersion, false);
            }

            Report_WriteTableSection(documentCompiler, "Running Processes");
            // Reading MainModule of another process can throw, for example for processes the
            // current user cannot access. Such a process is listed with "-". A MainModule of null
            // produces no line at all.
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process.MainModule != null)
                    {
                        Report_WriteTableLine(documentCompiler, process.ProcessName, process.MainModule.FileName, false);
                    }
                }
                catch (Exception)
                {
                    Report_WriteTableLine(documentCompiler, process.ProcessName, "-", false);
                }
            }

            documentCompiler.TableClose();

            // Reads the last 100 lines of the periodic log file under the user data path.
            Report_WriteLastLogEntries(documentCompiler, 100);
        }

        void Report_WriteError(HtmlDocumentCompiler documentCompiler, Exception expError)
        {
            Report_WriteTableLine(documentCompiler, "Error", expError.Message, false);
            Report_WriteTableLine(documentCompiler, "Source", expError.Source, false);
            // The stack trace goes out raw because it is wrapped in list markup; its text is
            // escaped line by line.
            Report_WriteTableLine(documentCompiler, "Stack Trace", this.CompileStackTrace(expError.StackTrace), true);
        }

        /// <summary>
        /// Splitting on '\n' leaves any '\r' at each line's end. Each line is HTML-encoded before
        /// it is wrapped in list items, which is why the caller can pass the result as raw.
        /// </summary>
        string CompileStackTrace(string strStackTrace)
        {
            if (string.IsNullOrEmpty(strStackTrace))
                return string.Empty;

            StringBuilder sbStackTrace = new StringBuilder();
            string[] astrLines;

            sbStackTrace.Append("<ul>");
            astrLines = strStackTrace.Split('\n');
            for (int intLine = 0; intLine < astrLines.Length; intLine++)
            {
                sbStackTrace.Append("<li>");
                sbStackTrace.Append(System.Net.WebUtility.HtmlEncode(astrLines[intLine]));
                sbStackTrace.Append("</li>");
            }
            sbStackTrace.Append("</ul>");

            return sbStackTrace.ToString();
        }

        void Report_WriteLastLogEntries(HtmlDocumentCompiler documentCompiler, int intLineCount)
        {
            IAppEnvironmentService baseService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

            Report_WriteSection(documentCompiler, "Last Log Entries (max " + intLineCount.ToString() + " lines)");

            try
            {

                // Any failure reading the log is swallowed, so the section heading can appear with
                // no content below it.
                string strContents = new PeriodicFileName(baseService.UserDataPath).MakeFilePath(true).ReadEndTokens(intLineCount, System.Text.Encoding.Default, "\n");

                documentCompiler.WriteHTML("<pre>");
                documentCompiler.WriteText(strContents);
                documentCompiler.WriteHTML("</pre>");
            }
            catch (Exception)
            {
            }
        }

        #endregion Rendering Methods
    }
}
