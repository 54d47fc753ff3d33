/*
 * View model for the free-edition banner, built the same way as the evaluation banner: a
 * MessagePanelModel advanced by a DispatcherTimer, licence expiry values, company and product
 * names, and a navigate command. The timer polls every 250 ms while the message list is not yet
 * available and switches to 6500 ms once ShowNextMessage succeeds. The command passes its
 * parameter to AppLicenses.TranslateLinkCode as a link code and forwards any non-empty result as
 * an open-link message.
 */
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;
using System;

using System.Windows.Threading;

namespace WelmeLio.ApplicationCore.WPF.Banner
{
    public class PanelBannerFreeViewModel : BaseComponentViewModel
    {
        private readonly MessagePanelModel _messagePanel;
        private RelayCommand _rcNavigate;

        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

        public PanelBannerFreeViewModel() {
            _messagePanel = new MessagePanelModel();

            // Timer wiring is skipped in design mode, and DisposeObject checks the same condition.
            if( !EnvironmentHelper.InDesignMode() ) {
                _timerUpdate.Tick += _timerUpdate_Tick;
                _timerUpdate.Interval = TimeSpan.FromMilliseconds(250);
                _timerUpdate.IsEnabled = true;
            }
        }

        /// <summary>
        /// Detaching Tick and disabling the timer keep it from reaching this view model after
        /// disposal.
        /// </summary>
        protected override void DisposeObject() {
            if( !EnvironmentHelper.InDesignMode() ) {
                _timerUpdate.Tick -= _timerUpdate_Tick;
                _timerUpdate.IsEnabled = false;
            } // if
            base.DisposeObject();
        }

        public MessagePanelModel MessagePanel
        {
            get { return _messagePanel; }
        }

        public int DaysRemaining
        {
            // 0 when no primary licence is loaded.
            get { return AppLicenses.PrimaryLicense?.DaysToExpire ?? 0; }
        }

        public bool ShowDaysRemaining
        {
            // False both without a licence and for a licence that has no expiry date.
            get { return ( AppLicenses.PrimaryLicense?.DateExpires ?? null ) != null; }
        }

        public string CompanyName
        {
            get { return AppEnvironment.CompanyName; }
        }

        public string ProductName
        {
            get { return AppEnvironment.ProductName; }
        }


        // ************************************************************
        #region "Commands"

        public RelayCommand CommandNavigate
        {
            get
            {
                return _rcNavigate ?? ( _rcNavigate = new RelayCommand(
                        ActionNavigate,
                        CanNavigate
                    )
                );
            }
        }

        /// <summary>
        /// A non-string parameter becomes null before translation; nothing is sent when the
        /// translated URL is null or empty.
        /// </summary>
        private void ActionNavigate(object objParams) {
            // the link to the page
            string LinkRefCode = objParams as string;
            string strURL = AppLicenses.TranslateLinkCode(LinkRefCode);

            if( !string.IsNullOrEmpty(strURL) ) {
                ApplicationInstance.Current.Mediator.SendOne<MsgOpenLink>( this, new MsgOpenLink(strURL) );
            }
        }

        /// <summary>
        /// Requires a product and a primary licence; otherwise the bound control is disabled.
        /// </summary>
        private bool CanNavigate(object obj) {
            if( AppProduct == null ) {
                return false;
            }

            if( AppLicenses.PrimaryLicense == null ) {
                return false;
            }

            return true;
        }
        #endregion // "Commands"

        /// <summary>
        /// Polling at 250 ms stops only once a message is shown; from then on the next message
        /// appears every 6.5 seconds, wrapping at the end of the list.
        /// </summary>
        private void _timerUpdate_Tick(object sender, EventArgs e) {
            if( _messagePanel.ShowNextMessage() ) {
                _timerUpdate.Interval = TimeSpan.FromMilliseconds(6500);
            }
        }
    }
}
