using WelmeLio.ApplicationCore.Boot.Services;
using System.Text;

namespace DataCompare.WPFGUI.Services
{
    public class AppProductDataCompareService : AppProductService
    {
        /// <summary>
        /// Set startup mode to single or multiple instance.
        /// </summary>
        public override StartupType StartupMode
        {
            get { return StartupType.Multiple; }
        }

        /// <summary>
        /// This will allow the application to be installed in portable mode.
        /// </summary>
        public override bool AllowPortable
        {
            get { return true; }
        }

        /// <summary>
        /// The product code that this application is registered as.
        /// </summary>
        public override string ProductCode
        {
            get { return "DATA-COMP"; }
        }

        /// <summary>
        /// Get the roles required to execute and import new licenses.
        /// </summary>
        /// <remarks>The roles are separated by commas</remarks>
        public override string LicenseRolesRequired
        {
            get { return "PRO_FULL,LITE"; }
        }

        /// <summary>
        /// Get the about text for the product.
        /// </summary>
        public override string GetAboutText()
        {
            StringBuilder strBuilder = new StringBuilder();

            // The text is WPF inline markup; the <%...%> tokens are placeholders filled in
            // elsewhere before display.
            strBuilder.Append("<Span FontFamily=\"Verdana\" FontSize=\"14\">");
            strBuilder.Append("Thank you for using <Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink>; we hope that it will be useful to you.");
            strBuilder.Append("<LineBreak/><LineBreak/>");
            strBuilder.Append("<Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink> has been designed to be simple and efficient to use, but if you have any suggestions or other feedback please feel free to contact us by visiting the <Hyperlink NavigateUri=\"<%FeedbackURL%>\">website</Hyperlink>, or clicking the feedback link.");
            strBuilder.Append("<LineBreak/><LineBreak/>");
            strBuilder.Append("To check for updates please visit <Hyperlink NavigateUri=\"<%CompanyURL%>\"><%CompanyName%></Hyperlink>.");
            strBuilder.Append("</Span>");
            return strBuilder.ToString();
        }
    }
}
