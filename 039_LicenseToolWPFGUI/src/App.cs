using System;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.WPF;

namespace LicenseTool.WPFGUI
{
  /// <summary>
  /// The License Tool program: the shared WPF application with this tool's boot strap.
  /// </summary>
  public class App : WelmeLioApp
  {
    [STAThread]
    public static void Main()
    {
      new App().Run();
    }

    protected override BootStrapBase CreateBootStrap()
    {
      return new BootStrapLicenseTool();
    }
  }
}
