/*
 * Turns a MachineInformation snapshot into a standalone HTML page holding a two-column table of
 * labelled values. Compile writes the page head and styles, then the application, process and
 * computer sections, then closes the table and the page. All of this goes into one StringBuilder
 * passed down through the helpers. PageBorder and BackgroundColor feed only the body style that
 * OpenReport writes, so they take effect only if set before Compile. List values such as
 * parameters and IP addresses are first rendered as an HTML bullet list and then placed in a value
 * cell.
 */
using WelmeLio.ApplicationCore.Boot.Model;

using System.Text;
using System.Windows.Media;

namespace WelmeLio.ApplicationCore.WPF.Common
{
    public class MachineInformationCompiler
    {
        private readonly MachineInformation _machineInformation;
        /// <summary>
        /// Body margin in pixels; 0 by default.
        /// </summary>
        private int _intBorder = 0;
        /// <summary>
        /// Written into the body style in the color's string form; transparent by default.
        /// </summary>
        private Color _colBackground = Colors.Transparent;
        public MachineInformationCompiler(MachineInformation machineInformation) {
            _machineInformation = machineInformation;
        }

        public MachineInformation MachineInformation
        {
            get { return _machineInformation; }
        }

        public int PageBorder
        {
            get { return _intBorder; }
            set { _intBorder = value; }
        }

        public Color BackgroundColor
        {
            get { return _colBackground; }
            set { _colBackground = value; }
        }

        /// <summary>
        /// Each call builds a new string from the settings in place at that moment. OpenReport and
        /// CloseReport both receive bWithTable true, so the TABLE element opened for the rows is
        /// also closed.
        /// </summary>
        public string Compile() {
            StringBuilder sbResult = new StringBuilder();

            OpenReport(sbResult, bWithTable: true);
            CompileApplicationInfo(sbResult);
            CompileProcessInfo(sbResult);
            CompileMachineInfo(sbResult);
            CloseReport(sbResult, bWithTable: true);
            return sbResult.ToString();
        }

        private void OpenReport(StringBuilder sbBody, bool bWithTable)
        {
            // add the header information and document definition
            sbBody.AppendLine("<html>");
            sbBody.AppendLine("<head>");
            sbBody.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\">");
            sbBody.AppendLine("<title>AppInstance Error Report</title>");
            sbBody.AppendLine("<style>");
            // These body rules are appended without line breaks, so PageBorder and BackgroundColor
            // end up inside one body rule; with PageBorder 10 it reads margin: 10px.
            sbBody.Append("body { padding: 0px; }");
            sbBody.Append("body { font-size: 9pt; font-family: arial; margin: ");
            sbBody.Append(_intBorder);
            sbBody.Append("px; background-color: ");
            sbBody.Append(_colBackground.ToString());
            sbBody.Append("; }");
            sbBody.AppendLine("a{ font-weight: bold; font-size: 9pt; color: #000040; font-family: arial}");
            sbBody.AppendLine("td { font-size: 9pt; font-family: arial; text-align: left; vertical-align: top; }");
            sbBody.AppendLine(".Label { font-weight: bold; text-align: left}");
            sbBody.AppendLine(".DataLeft { font-size: 8pt; padding-right: 2px; padding-left: 2px; padding-top: 1px; }");
            sbBody.AppendLine(".Section { font-weight: bold; font-size: 11pt; border: darkgray 1px solid; background-color: lightgrey; }");

            sbBody.AppendLine("</style>");
            sbBody.AppendLine("</head>");
            sbBody.AppendLine("<body bgcolor=\"FFFFFF\">");

            // Without the table, the rows written by WriteSection and WriteEntry would have no
            // enclosing TABLE element.
            if (bWithTable)
            {
                sbBody.AppendLine("<TABLE WIDTH=100% CELLPADDING=1 CELLSPACING=1>");
            }
        }

        private void CompileApplicationInfo(StringBuilder sbBody)
        {
            WriteSection(sbBody, "Application Information");
            WriteEntry(sbBody, "Name", _machineInformation.Name);
            WriteEntry(sbBody, "Version", _machineInformation.Version);
            WriteEntry(sbBody, "Product", _machineInformation.Product);
            WriteEntry(sbBody, "Description", _machineInformation.Description);
            WriteEntry(sbBody, "Company", _machineInformation.Company);
            WriteEntry(sbBody, "Author", _machineInformation.Author);
        }

        private void CompileProcessInfo(StringBuilder sbBody)
        {
            WriteSection(sbBody, "Process Information");
            WriteEntry(sbBody, "Process Name", _machineInformation.ProcessName);
            WriteEntry(sbBody, "Memory", _machineInformation.Memory);
            WriteEntry(sbBody, "Architecture", _machineInformation.Architecture);
            WriteEntry(sbBody, "Parameters", CompileNameList(_machineInformation.Parameters));
        }

        private void CompileMachineInfo(StringBuilder sbBody)
        {
            WriteSection(sbBody, "Computer Information");
            WriteEntry(sbBody, "User Name", _machineInformation.UserName);
            WriteEntry(sbBody, "Domain Name", _machineInformation.DomainName);
            WriteEntry(sbBody, "Machine Name", _machineInformation.MachineName);
            WriteEntry(sbBody, "IP Address(s)", CompileNameList(_machineInformation.IPAddress));
            WriteEntry(sbBody, "OS Version", _machineInformation.OSVersion);
            WriteEntry(sbBody, ".NET Version", _machineInformation.DotNetVersion);
        }

        private void CloseReport(StringBuilder sbBody, bool bWithTable) {
            if (bWithTable) {
                sbBody.AppendLine("</TABLE>");
            } // if

            sbBody.AppendLine("</body>");
            sbBody.AppendLine("</html>");
        }

        /// <summary>
        /// A section heading is one row whose single cell spans both columns, styled by the Section
        /// class.
        /// </summary>
        private void WriteSection(StringBuilder sbBody, string strName) {
            sbBody.Append("<TR><TD CLASS=\"Section\" COLSPAN=2>");
            sbBody.Append(strName);
            sbBody.AppendLine("</TD></TR>");
        }
        /// <summary>
        /// Each entry is one row: the label cell does not wrap, and the value text follows on its
        /// own line in the second cell; a null value leaves that cell empty.
        /// </summary>
        private void WriteEntry(StringBuilder sbBody, string strName, string strValue) {
            sbBody.Append("<TR><TD CLASS=\"Label\" NOWRAP>");
            sbBody.Append(strName);
            sbBody.AppendLine("</TD><TD>");
            sbBody.AppendLine(strValue);
            sbBody.AppendLine("</TD></TR>");

        }

        /// <summary>
        /// Returns a UL block with one LI per name, e.g. two addresses give two LI lines; an empty
        /// sequence gives an empty list, and a null sequence throws when enumerated.
        /// </summary>
        private string CompileNameList(System.Collections.Generic.IEnumerable<string> enumNames) {
            StringBuilder sbResult = new StringBuilder();
            sbResult.AppendLine("<UL>");

            foreach (string strName in enumNames)
            {
                sbResult.Append("<LI>");
                sbResult.Append(strName);
                sbResult.AppendLine("</LI>");
            }

            sbResult.AppendLine("</UL>");
            return sbResult.ToString();
        }
    }
}
