/*
 * Fixes this program's product settings as constant overrides of AppProductService and builds its
 * About text.
 */
using WelmeLio.ApplicationCore.Boot.Services;
using System.Text;

namespace DataStream.WPFGUI.Services
{
    /// <summary>
    /// The Data Stream product, as the desktop program presents it.
    /// </summary>
    public class AppProductDataStreamService : AppProductService
    {
        /// <summary>
        /// StartupType.Multiple here; ProductCode and LicenseRolesRequired are fixed strings, the
        /// latter a comma-separated list.
        /// </summary>
        public override StartupType StartupMode { get { return StartupType.Multiple; } }
        public override string ProductCode { get { return "DATA-CLNR"; } }
        public override string LicenseRolesRequired { get { return "PRO_FULL,LITE"; } }

        public override string GetAboutText()
        {
            StringBuilder sb = new StringBuilder();

            // The text is WPF inline markup (Span, Hyperlink, LineBreak); the <%...%> placeholders
            // are not filled in here.
            sb.Append("<Span FontFamily=\"Verdana\" FontSize=\"14\">");
            sb.Append("Thank you for using <Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink>. Feel free to use it as you wish; we hope that it will be useful to you.");
            sb.Append("<LineBreak/><LineBreak/>");
            sb.Append("To check for updates please visit <Hyperlink NavigateUri=\"<%CompanyURL%>\"><%CompanyName%></Hyperlink>.");
            sb.Append("</Span>");

            return sb.ToString();
        }
    }
}
