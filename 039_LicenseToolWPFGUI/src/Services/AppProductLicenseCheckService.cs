/*
 * Supplies the product settings that the application core reads at boot: sign-in is required
 * before start, portable use is allowed, and the product code and required license role are fixed
 * strings. It also builds the About text.
 */
using System;
using System.Text;

using WelmeLio.ApplicationCore.Boot.Services;

namespace LicenseTool.WPFGUI.Services
{
  public class AppProductLicenseCheckService : AppProductService
  {
    public override StartupType StartupMode => StartupType.SignInRequired;
    public override bool AllowPortable => true;
    public override string ProductCode => "UTIL-LIC";
    public override string LicenseRolesRequired => "Free";

    public override string GetAboutText()
    {
      StringBuilder text = new StringBuilder();
      text.Append("<Span FontFamily=\"Verdana\" FontSize=\"14\">");
      // The text is XAML inline markup. The <%...%> tokens for the product name and URLs stay as
      // written in the returned string.
      text.Append("Thank you for using <Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink>; we hope that it will be useful to you.");
      text.Append("<LineBreak/><LineBreak/>");
      text.Append("<Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink> has been designed to be simple and efficient to use, but if you have any suggestions or other feedback please feel free to contact us by visiting the <Hyperlink NavigateUri=\"<%FeedbackURL%>\">website</Hyperlink>, or clicking the feedback link.");
      text.Append("<LineBreak/><LineBreak/>");
      text.Append("To check for updates please visit <Hyperlink NavigateUri=\"<%CompanyURL%>\"><%CompanyName%></Hyperlink>.");
      text.Append("</Span>");
      return text.ToString();
    }
  }
}
