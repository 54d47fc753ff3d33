/*
 * Describes the HTML cleaner command-line product to the application framework. It runs as an
 * executable under a fixed product code, requires the PRO_FULL licence role and supplies its about
 * text as inline markup.
 */
using System.Text;
using WelmeLio.ApplicationCore.Boot.Services;

namespace HTMLCleaner.Command.Services
{
    public class AppProductDataCleanerService : AppProductService
    {
        #region Properties

        // --- Startup mode type
        public override StartupType StartupMode => StartupType.AppExe;

        // --- Software code (unique)
        public override string ProductCode => "HTML-CLNR";

        // --- License options
        public override string LicenseRolesRequired => "PRO_FULL";

        #endregion

        #region Functions

        // --- About text of your app for the about/help.
        public override string GetAboutText()
        {
            // Returns XAML-style inline markup (Span, Hyperlink, LineBreak), not HTML. The
            // <%Name%> tokens for product, feedback and company details are left unreplaced in the
            // returned text.
            var buffer = new StringBuilder();

            buffer.Append(@"<Span FontFamily=""Verdana"" FontSize=""14"">");

            buffer.Append(@"Thank you for using <Hyperlink NavigateUri=""<%ProductURL%>""><%ProductName%></Hyperlink>. Feel free to use it as you wish; we hope that it will be useful to you.");

            buffer.Append(@"<LineBreak/><LineBreak/>");

            buffer.Append(@"<Hyperlink NavigateUri=""<%ProductURL%>""><%ProductName%></Hyperlink> has been designed to be simple and efficient to use, but if you have any suggestions or other feedback please feel free to contact us by visiting the <Hyperlink NavigateUri=""<%FeedbackURL%>"">website</Hyperlink>, or clicking the feedback link.");

            buffer.Append(@"<LineBreak/><LineBreak/>");

            buffer.Append(@"To check for updates please visit <Hyperlink NavigateUri=""<%CompanyURL%>""><%CompanyName%></Hyperlink>.");

            buffer.Append(@"</Span>");

            return buffer.ToString();
        }

        #endregion
    }
}
