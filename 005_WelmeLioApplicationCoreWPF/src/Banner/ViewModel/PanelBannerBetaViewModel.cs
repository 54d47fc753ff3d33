/*
 * Backs a beta banner panel, exposing the primary license's remaining days plus company and
 * product names, and a navigate command that translates a link code and sends an open-link message
 * when the result is non-empty.
 */
namespace WelmeLio.ApplicationCore.WPF.Banner.ViewModel
{
    using System;

    using static WelmeLio.Core.Architecture.Mediator;
    using WelmeLio.Core.MVVM.Helper;
    using WelmeLio.Core.WPFGUI.Messages;
    using WelmeLio.ApplicationCore.WPF.ViewModel;


    public class PanelBannerBetaViewModel : BaseWindowViewModel
    {
        #region Construction

        public PanelBannerBetaViewModel() {}

        #endregion Construction
        #region Properties

        /// <summary>
        /// Shows 0 when there is no primary license.
        /// </summary>
        public int DaysRemaining { get { return AppLicenses.PrimaryLicense?.DaysToExpire ?? 0; } }

        public string CompanyName { get { return AppEnvironment.CompanyName; } }

        public string ProductName { get { return AppEnvironment.ProductName; } }

        #endregion Properties
        #region Command Navigate

        private RelayCommand _rcNavigate;

        /// <summary>
        /// Created on first access, then reused.
        /// </summary>
        public RelayCommand CommandNavigate { get { return _rcNavigate ?? ( _rcNavigate = new RelayCommand(ActionNavigate, CanNavigate) ); } }

        void ActionNavigate(object objParams) 
        {
            // A non-string parameter becomes null here.
            var uri = objParams as String;
            var link = AppLicenses.TranslateLinkCode( uri );
            if( string.IsNullOrEmpty( link ) == false ) Messenger.SendOne( this, new MsgOpenLink( link ) );
        }

        /// <summary>
        /// Requires both a product and a primary license.
        /// </summary>
        bool CanNavigate(object obj) { return (null != AppProduct) && (null != AppLicenses.PrimaryLicense); }

        #endregion Command Navigate
    }
}
