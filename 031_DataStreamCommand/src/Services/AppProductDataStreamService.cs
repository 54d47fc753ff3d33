/*
 * Describes this command-line product to the application framework. It starts in local mode,
 * identifies itself with a fixed product code, lists the license roles it accepts, and supplies
 * the About text.
 */
using WelmeLio.ApplicationCore.Boot.Services;
using System;
using System.Text;

namespace DataStream.Command.Services
{
    public class AppProductDataStreamService : AppProductService
    {
        public override StartupType StartupMode { get { return StartupType.Local; } }
        public override String ProductCode { get { return "DATA-CLNR"; } }
        /// <summary>
        /// A comma-separated list of license roles, either of which is accepted.
        /// </summary>
        public override String LicenseRolesRequired { get { return "PRO_FULL,LITE"; } }
                
        /// <summary>
        /// Returns Span, Hyperlink and LineBreak markup. The &lt;%...%&gt; tokens are returned
        /// as-is and are not substituted here.
        /// </summary>
        public override String GetAboutText()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<Span FontFamily=\"Verdana\" FontSize=\"14\">");
            sb.Append("Thank you for using <Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink>. Feel free to use it as you wish; we hope that it will be useful to you.");
            sb.Append("<LineBreak/><LineBreak/>");
            sb.Append("<Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink> has been designed to be simple and efficient to use, but if you have any suggestions or other feedback please feel free to contact us by visiting the <Hyperlink NavigateUri=\"<%FeedbackURL%>\">website</Hyperlink>, or clicking the feedback link.");
            sb.Append("<LineBreak/><LineBreak/>");
            sb.Append("To check for updates please visit <Hyperlink NavigateUri=\"<%CompanyURL%>\"><%CompanyName%></Hyperlink>.");
            sb.Append("</Span>");

            return sb.ToString();
        }
    }
}
