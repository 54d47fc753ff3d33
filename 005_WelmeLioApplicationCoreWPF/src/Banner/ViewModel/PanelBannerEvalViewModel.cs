/*
 * View model for the evaluation banner. It owns a MessagePanelModel and, outside design mode, a
 * DispatcherTimer that advances that panel to its next message every 6.5 seconds. DisposeObject
 * detaches the timer and stops it. It also exposes the license's remaining days and whether the
 * license has an expiry date. A navigate command translates a link-code parameter into a URL and
 * sends it through the mediator.
 */
namespace WelmeLio.ApplicationCore.WPF.Banner.ViewModel
{
    #region Imports

    using System;
    using System.Windows.Threading;
    using Microsoft.Win32;

    using Core.Architecture.ZoneManager;
    using Core.MVVM.Helper;
    using Core.WPFGUI.Messages;
    using WPF.ViewModel;

    using Boot.Product.Licensing;
    #endregion

    /// <summary>
    /// Model of eval panel
    /// </summary>
    public class PanelBannerEvalViewModel : BaseComponentViewModel
    {
        #region Fields

        private readonly MessagePanelModel _messagePanel;
        private RelayCommand _rcNavigate;

        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so the
        /// panel's property notifications arise on that thread.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

        #endregion

        #region ConstructorAndDestructor

        public PanelBannerEvalViewModel()
        {
            this._messagePanel  = new MessagePanelModel();

            // In design mode no timer is started, so the designer shows a fixed first message.
            if (!InDesignMode())
            {
                

                this._timerUpdate.Tick += this._timerUpdate_Tick;
                this._timerUpdate.Interval = TimeSpan.FromMilliseconds(6500);
                // Enabling the timer starts it; the first advance comes 6500 ms after
                // construction.
                this._timerUpdate.IsEnabled = true;


            }
        }

        protected override void DisposeObject()
        {
            if (!InDesignMode())
            {
                

                // Stopping the timer removes it from the dispatcher, which otherwise keeps a
                // running timer, and through the handler this view model, alive.
                this._timerUpdate.Tick -= this._timerUpdate_Tick;
                this._timerUpdate.IsEnabled = false;

                
            }
            base.DisposeObject();
        }

        #endregion

        #region PublicInterfaceNavigation

        public MessagePanelModel MessagePanel => this._messagePanel;


        /// <summary>
        /// Yields 0 when there is no primary license or it reports no days.
        /// </summary>
        public Int32 DaysRemaining => AppLicenses.PrimaryLicense?.DaysToExpire ?? 0;

        /// <summary>
        /// True only when a primary license exists and has an expiry date.
        /// </summary>
        public Boolean ShowDaysRemaining => AppLicenses.PrimaryLicense?.DateExpires != null;

        public String CompanyName => AppEnvironment.CompanyName;

        public String ProductName => AppEnvironment.ProductName;

        public RelayCommand CommandNavigate
        {
            get
            {
                return this._rcNavigate ?? (this._rcNavigate = new RelayCommand(this.ActionNavigate, this.CanNavigate));
            }
        }


        private void ActionNavigate(Object objParams)
        {
            // A parameter that is not a string is passed on as a null code.
            String code = objParams as String;
            var url = AppLicenses.TranslateLinkCode(code);
            if (!String.IsNullOrEmpty(url))
            {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(url));
            }
        }

        /// <summary>
        /// False when either AppProduct or the primary license is missing.
        /// </summary>
        private Boolean CanNavigate(Object obj)
        {
            if (AppProduct == null)
            {
                return false;
            }

            return AppLicenses.PrimaryLicense != null;
        }

        #endregion



        #region EventHandling
        /// <summary>
        /// Rotates the shared panel; the view bound to MessagePanel updates through its
        /// notifications.
        /// </summary>
        private void _timerUpdate_Tick(Object sender, EventArgs e)
        {
            this.MessagePanel.ShowNextMessage();
        }
        #endregion

    }
}
