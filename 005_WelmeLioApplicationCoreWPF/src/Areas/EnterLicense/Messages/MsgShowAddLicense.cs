/*
 * Mediator message that asks for the add-license dialog, with a settable License property for
 * passing a license along with the request.
 */
using WelmeLio.ApplicationCore.WPF.ViewModel;
using System.ComponentModel;
using System.Windows;
using WelmeLio.ApplicationCore.WPF.Messages;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using License = WelmeLio.ApplicationCore.Boot.Product.Licensing.License;

namespace WelmeLio.ApplicationCore.WPF.Areas.EnterLicense.Messages
{
    public class MsgShowAddLicense : MsgInteractive
    {
        public License License { get; set; }
    }
}
