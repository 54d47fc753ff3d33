/*
 * Contract for supplying an IConfiguration and for asking for it to be refreshed.
 */
using DataApp.Shared.Engine.ExchangeEdit.Interface;

namespace DataCompare.WPFGUI.WindowView.Main.Interface
{
    public interface IConfigSupplier
    {
        IConfiguration GetConfiguration();
        void RefreshConfiguration();
    }
}
