using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.WPF;

namespace DataCompare.WPFGUI
{
    /// <summary>
    /// The Data Compare application: the shared WPF start-up, with this product's bootstrap.
    /// </summary>
    public partial class App : WelmeLioApp
    {
        protected override BootStrapBase CreateBootStrap()
        {
            return new BootStrapDataCompare();
        }
    }
}
