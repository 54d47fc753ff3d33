using System;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.WPF;

namespace DataStream.WPFGUI
{
    /// <summary>
    /// The Data Stream program: the shared WPF application with this product's boot strap.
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
            return new BootStrapDataStream();
        }
    }
}
