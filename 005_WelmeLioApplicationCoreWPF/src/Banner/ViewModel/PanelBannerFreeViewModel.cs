/*
 * Backs a free-edition banner with license days remaining, company and product names, and a
 * navigate command. The command turns a link-code parameter into a URL through the license object
 * and sends an open-link message through the application mediator.
 */
#region

using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;

#endregion

namespace WelmeLio.ApplicationCore.WPF.Banner.ViewModel;

public class PanelBannerFreeViewModel : BaseComponentViewModel
{
    private readonly MessagePanelModel _messagePanel;
    private RelayCommand _rcNavigate;

    public PanelBannerFreeViewModel()
    {
        _messagePanel = new MessagePanelModel();
    }

    public MessagePanelModel MessagePanel => _messagePanel;

    /// <summary>
    /// Falls back to 0 when there is no primary license.
    /// </summary>
    public int DaysRemaining => AppLicenses.PrimaryLicense?.DaysToExpire ?? 0;

    /// <summary>
    /// False when the license is missing or has no expiry date.
    /// </summary>
    public bool ShowDaysRemaining => AppLicenses.PrimaryLicense?.DateExpires != null;

    public string CompanyName => AppEnvironment.CompanyName;

    public string ProductName => AppEnvironment.ProductName;

    public RelayCommand CommandNavigate =>
        _rcNavigate ??= new RelayCommand(ActionNavigate, CanNavigate);

    private void ActionNavigate(object objParams)
    {
        var strCode = objParams as string;
        var strURL = AppLicenses.TranslateLinkCode(strCode);
        // A code that yields a null or empty URL sends nothing.
        if (!string.IsNullOrEmpty(strURL))
            ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(strURL));
    }

    private bool CanNavigate(object obj)
    {
        // The command is enabled only when both a product and a primary license exist.
        if (AppProduct == null)
            return false;
        return AppLicenses.PrimaryLicense != null; }
}
