/*
 * Keeps a list of display messages fetched once at construction, using the primary license's
 * product code, the "MSG-PROEVAL" key and a TokenProcessor built on a product-environment
 * supplier. An index selects the current message, and setting it raises change notifications for
 * both the index and CurrentMessage. ShowNextMessage advances the index cyclically. A command
 * sends the current message's link through the application mediator as an open-link message.
 */
namespace WelmeLio.ApplicationCore.WPF.Banner.ViewModel
{
    #region Imports

    using System;
    using System.Collections.Generic;

    using Core.Architecture.ZoneManager;
    using Core.MVVM.Helper;
    using Core.Text.Serialisation.Scripting;
    using Core.Text.Serialisation.Scripting.Resolver;
    using Core.WPFGUI.Messages;
    using Internal.Descriptor.MessageDisplay;
    using WPF.ViewModel;

    using Boot.Product.Scripting;
    using Boot.Product;

    #endregion

    /// <summary>
    /// Message pane model.
    /// </summary>
    public class MessagePanelModel : BaseComponentViewModel
    {
        #region Fields

        private readonly List<MessageDisplay> _listMessages;
        /// <summary>
        /// Starts at 0, so the first message is current right after construction; with an empty
        /// list CurrentMessage is null.
        /// </summary>
        private int _currentMessage;

        private RelayCommand _rcNavigateExternal;

        #endregion

        #region ConstructorAndDestructor

        public MessagePanelModel()
        {
            TokenProcessor tokenProces = new TokenProcessor(
                new TokenResolverObject(
                    new TokenSupplierProductEnv()));

            this._listMessages = new List<MessageDisplay>(
                MessageDisplayHelper.FetchMessages(
                    AppLicenses.PrimaryLicense.ProductCode,
                    "MSG-PROEVAL", 
                    tokenProces));
        }

        #endregion

        #region PublicInterfaceNavigation

        public MessageDisplay CurrentMessage
        {
            get
            {
                // The setter allows an index equal to Count, which lands here as null: with 3
                // messages, setting 5 clamps to 3 and CurrentMessage returns null.
                if (this._currentMessage >= 0 && this._currentMessage < this._listMessages.Count)
                {
                    return this._listMessages[this._currentMessage];
                }
                return null;
            }
        }

        public int MessageIndex
        {
            get{ return this._currentMessage;}
            set
            {
                value = Math.Max(0, value);
                value = Math.Min(this._listMessages.Count, value);
                // CurrentMessage is announced only when the index actually changes.
                if (this.SetAndNotify(ref this._currentMessage, value))
                {
                    this.RaisePropertyChanged(nameof(CurrentMessage));
                }
            }
        }

        public void ShowNextMessage()
        {
            int newValue = this.MessageIndex;
            newValue++;
            // Wraps to the start: with 3 messages, index 2 becomes 3 and then 0. With no messages,
            // the index stays 0 and nothing is raised.
            if (newValue >= this._listMessages.Count) newValue = 0;
            this.MessageIndex = newValue;
        }

        #endregion

        #region Commands



        public RelayCommand CommandNavigateExternal
        {
            get
            {
                // Built once and reused, so bindings keep the same command instance.
                return this._rcNavigateExternal ?? (this._rcNavigateExternal = new RelayCommand(this.ActionNavigateExternal, this.CanNavigateExternal));
            }
        }

        private void ActionNavigateExternal(Object objParams)
        {
            var url = this.CurrentMessage?.LinkURL;
            if (!String.IsNullOrEmpty(url))
            {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(url));
            }

        }

        /// <summary>
        /// Disabled only when there is no current message; a message with an empty link still
        /// enables it, and the action then does nothing.
        /// </summary>
        private Boolean CanNavigateExternal(Object obj)
        {
            return this.CurrentMessage != null;
        }

        #endregion
    }
}
