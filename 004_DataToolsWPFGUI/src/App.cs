using System;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.WPF;

namespace DataTools.WPFGUI
{
  /// <summary>
  /// The Data Tools program: the shared WPF application with this product's boot strap.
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
      return new BootStrapDataTools();
    }
  }
}
