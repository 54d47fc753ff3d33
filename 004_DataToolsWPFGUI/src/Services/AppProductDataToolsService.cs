/*
 * Supplies the product settings that the shared boot code reads, as fixed overrides, and builds
 * the about text as a markup string.
 */
using System.Text;
using WelmeLio.ApplicationCore.Boot.Services;

namespace DataTools.WPFGUI.Services
{
  /// <summary>
  /// The product this application is registered as, and the licence roles it runs under.
  /// </summary>
  public class AppProductDataToolsService : AppProductService
  {
    public override StartupType StartupMode => StartupType.Multiple;
    public override bool AllowPortable => true;
    public override string ProductCode => "DATA-TOOLS";
    public override string LicenseRolesRequired => "Free";

    /// <summary>
    /// The result is one Span of WPF text markup holding two sentences split by two line breaks.
    /// Each sentence has a Hyperlink whose address and text are &lt;%...%&gt; tokens, kept
    /// literally in the string.
    /// </summary>
    public override string GetAboutText()
    {
      StringBuilder text = new StringBuilder();
      text.Append("<Span FontFamily=\"Verdana\" FontSize=\"14\">");
      text.Append("Thank you for using <Hyperlink NavigateUri=\"<%ProductURL%>\"><%ProductName%></Hyperlink>; we hope that it will be useful to you.");
      text.Append("<LineBreak/><LineBreak/>");
      text.Append("To check for updates please visit <Hyperlink NavigateUri=\"<%CompanyURL%>\"><%CompanyName%></Hyperlink>.");
      text.Append("</Span>");
      return text.ToString();
    }
  }
}
