/*
 * Builds an HTML diagnostic report for one exception, lazily and only once, the first time Report
 * or EncodedReport is read. Both properties share one cached HtmlDocumentCompiler. _Compile writes
 * every level of the exception chain, then application and machine details, then calls the virtual
 * Compile hook, then lists loaded modules, running processes and the tail of the log file. The row
 * helpers write names and values through WriteText, and write a value straight to Output when raw
 * is asked for. The current process is captured at construction, so its name and modules are the
 * ones in the report.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;

using WelmeLio.Core.WEB.Direct;

using WelmeLio.Core.Extensions;

using System.Globalization;

namespace WelmeLio.ApplicationCore.Common.ErrorHandlers
{
    public class ErrorReport
    {
        private readonly Exception _expError;
        /// <summary>
        /// Captured once in the constructor and read later by _Compile for the process name and the
        /// loaded module list.
        /// </summary>
        private readonly Process _procError;

        /// <summary>
        /// Stays null until Report or EncodedReport is first read, then holds the compiled document
        /// so later reads reuse it without collecting the data again.
        /// </summary>
        private HtmlDocumentCompiler _documentCompiler;

        public ErrorReport(Exception expError)
        {
            _expError = expError;
            _procError = Process.GetCurrentProcess();
        }

        public Exception Error
        {
            get { return _expError; }
        }

        public String Report
        {
            get
            {
                // The first read builds the whole report; EncodedReport checks the same field, so
                // whichever property is read first pays the cost.
                if(_documentCompiler == null)
                {
                    _documentCompiler = new HtmlDocumentCompiler();
                    _Compile(_documentCompiler);
                }

                return _documentCompiler.GetBody();
            }
        }

        public string EncodedReport
        {
            get
            {
                if (_documentCompiler == null)
                {
                    _documentCompiler = new HtmlDocumentCompiler();
                    _Compile(_documentCompiler);
                }

                // Reads the same cached document as Report and returns it through GetEncodedBody
                // instead of GetBody.
                return _documentCompiler.GetEncodedBody(false);
            }
        }

        /// <summary>
        /// Called by _Compile after the machine table is closed and before the modules table opens,
        /// so an override must open and close its own tables; the base version adds nothing.
        /// </summary>
        protected virtual void Compile(HtmlDocumentCompiler documentCompiler)
        {

        }

        /// <summary>
        /// Writes a heading as a stand-alone highlighted div, not as a table row, so it must be
        /// called while no table is open.
        /// </summary>
        protected void Report_WriteSection(HtmlDocumentCompiler documentCompiler, String strSectionName)
        {
            // start
            documentCompiler.Output.Write("<div style=\"width: 100%; background-color: #FFFFC0; border: 1px solid #C0C000;\">");
            documentCompiler.Output.Write("<strong>");
            documentCompiler.WriteText(strSectionName);
            documentCompiler.Output.Write("</strong>");
            // end
            documentCompiler.Output.WriteLine("</div>");
        }

        /// <summary>
        /// Writes a heading row whose one cell spans both columns; call it only between TableOpen
        /// and TableClose.
        /// </summary>
        protected void Report_WriteTableSection(HtmlDocumentCompiler documentCompiler, String strSectionName)
        {
            // start
            documentCompiler.Output.Write("<tr>");
            documentCompiler.Output.Write("<td colspan=\"2\" style=\"background-color: #FFFFC0; border: 1px solid #C0C000;\">");
            documentCompiler.Output.Write("<strong>");
            documentCompiler.WriteText(strSectionName);
            documentCompiler.Output.Write("</strong>");
            documentCompiler.Output.Write("</td>");
            // end
            documentCompiler.Output.WriteLine("</tr>");
        }

        /// <summary>
        /// Writes a two-column row with the name in bold; a null or empty value is shown as "-".
        /// </summary>
        protected void Report_WriteTableLine(HtmlDocumentCompiler documentCompiler, String strName, String strValue, Boolean bRaw)
        {
            // start
            documentCompiler.Output.Write("<tr>");
            // name
            documentCompiler.Output.Write("<td nowrap>");
            documentCompiler.Output.Write("<strong>");
            documentCompiler.WriteText(strName);
            documentCompiler.Output.Write("</strong>");
            documentCompiler.Output.Write("</td>");
            // value
            documentCompiler.Output.Write("<td>");
            // Raw values go to Output unchanged and must already be valid HTML, as with the stack
            // trace list that CompileStackTrace has encoded line by line.
            if (bRaw)
            {
                documentCompiler.Output.Write(string.IsNullOrEmpty(strValue) ? "-" : strValue);
            }
            else
            {
                documentCompiler.WriteText(string.IsNullOrEmpty(strValue) ? "-" : strValue);
            }
            documentCompiler.Output.Write("</td>");
            // end
            documentCompiler.Output.WriteLine("</tr>");
        }

        private void _Compile(HtmlDocumentCompiler documentCompiler)
        {
            // Depth in the chain: an exception wrapping one inner exception gives the sections
            // "Error Details [0]" and "Error Details [1]".
            Int32 IntErrorLevel = 0;

            Exception expError = _expError;
            // Every level of the chain goes into one table, each level under its own heading row.
            documentCompiler.TableOpen();
            while (expError != null)
            {
                Report_WriteTableSection(documentCompiler, "Error Details [" + IntErrorLevel.ToString() + "]");
                Report_WriteError(documentCompiler, expError);
                expError = expError.InnerException;
                IntErrorLevel++;
            }
            documentCompiler.TableClose();
            documentCompiler.TableOpen();
            //
            // Application
            //
            Report_WriteTableSection(documentCompiler, "Application");
            Report_WriteTableLine(documentCompiler, "Process Name", _procError.ProcessName, false);
            Report_WriteTableLine(documentCompiler, "Command Line", Environment.CommandLine, false);
            //
            // Machine
            //
            Report_WriteTableSection(documentCompiler, "Machine");
            Report_WriteTableLine(documentCompiler, "User Name", Environment.UserName, false);
            Report_WriteTableLine(documentCompiler, "User Domain Name", Environment.UserDomainName, false);
            Report_WriteTableLine(documentCompiler, "Machine Name", Environment.MachineName, false);
            Report_WriteTableLine(documentCompiler, "OS Version", Environment.OSVersion.ToString(), false);
            Report_WriteTableLine(documentCompiler, ".NET Version", Environment.Version.ToString(), false);
            Report_WriteTableLine(documentCompiler, "Processors", Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture), false);
            documentCompiler.TableClose();
            // Both tables are closed at this point, so the hook starts between tables.
            Compile(documentCompiler);
            documentCompiler.TableOpen();
            //
            // Loaded Modules
            //
            Report_WriteTableSection(documentCompiler, "Loaded Modules");
            foreach(ProcessModule processModule in _procError.Modules)
            {
                // Each row is the module's file name and its file version; a module without a
                // version shows "-".
                Report_WriteTableLine(documentCompiler, processModule.ModuleName, processModule.FileVersionInfo.FileVersion, false);
            }
            //
            // Running Processes
            //
            Report_WriteTableSection(documentCompiler, "Running Processes");
            foreach (Process process in Process.GetProcesses())
            {
                // Reading MainModule can throw for processes the current one may not inspect; such
                // a process still gets a row, with "-" as its value.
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
            // Ends the report with up to the last 100 lines of the log.
            Report_WriteLastLogEntries(documentCompiler, 100);
        }

        private void Report_WriteError(HtmlDocumentCompiler documentCompiler, Exception expError)
        {
            Report_WriteTableLine(documentCompiler, "Error", expError.Message, false);
            Report_WriteTableLine(documentCompiler, "Source", expError.Source, false);
            Report_WriteTableLine(documentCompiler, "Stack Trace", CompileStackTrace(expError.StackTrace), true);
        }

        /// <summary>
        /// Turns a stack trace into an HTML list, one item per line, each encoded; "at A\n at B"
        /// becomes "&lt;ul&gt;&lt;li&gt;at A&lt;/li&gt;&lt;li&gt; at B&lt;/li&gt;&lt;/ul&gt;". A
        /// null or empty trace yields an empty string, which the row then shows as "-".
        /// </summary>
        private String CompileStackTrace(String strStackTrace)
        {
            if (string.IsNullOrEmpty(strStackTrace))
            {
                return string.Empty;
            }

            StringBuilder strb = new StringBuilder();
            String[] rgStr = null;
            Int32 itr = 0;

            strb.Append("<ul>");
            rgStr = strStackTrace.Split(new[] { '\n' });
            for (itr = 0; itr < rgStr.Length; ++itr)
            {
                strb.Append("<li>");
                strb.Append(WebUtility.HtmlEncode(rgStr[itr]));
                strb.Append("</li>");
            }
            strb.Append("</ul>");

            return strb.ToString();
        }

        private void Report_WriteLastLogEntries(HtmlDocumentCompiler documentCompiler, int intLineCount)
        {
            // The heading is written before the read, so it stays in the report even when the log
            // cannot be read.
            Report_WriteSection(documentCompiler, "Last Log Entries (max " + intLineCount.ToString() + " lines)");

            try
            {
                var strLoggingPath = new Core.Architecture.Logging.Direct.PeriodicFileName(ExecutionContextCommon.Current.UserDataPath).MakeFilePath(true);
                // Takes the last intLineCount pieces of the file split on "\n", read with the
                // system default encoding.
                var strText = FileSystemExtentions.ReadEndTokens(strLoggingPath, intLineCount, Encoding.Default, "\n");

                // The pre element keeps the log's line breaks when the text is shown.
                documentCompiler.WriteHTML("<pre>");
                documentCompiler.WriteText(strText);
                documentCompiler.WriteHTML("</pre>");
            }
            catch(Exception)
            {
            }
        }
    }
}
