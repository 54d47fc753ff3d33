/*
 * Holds a rotating list of display messages for a banner and exposes the current one for binding.
 * CheckMessages loads the list lazily, the first time ShowNextMessage runs after the
 * external-product service reports it is initialised. Until then ShowNextMessage returns false and
 * the index stays at -1. Each later call advances the index, wraps to the start and raises change
 * notice for CurrentMessage. CommandNavigateExternal sends the current message's link through the
 * application mediator.
 */
using WelmeLio.ApplicationCore.WPF.Banner.Helper;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.Banner.Model;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Scripting;
using WelmeLio.Core.Text.Scripting.Resolver;
using WelmeLio.Core.WPFGUI.Messages;

using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace WelmeLio.ApplicationCore.WPF.Banner
{
    public class MessagePanelModel : BaseComponentViewModel
    {
        /// <summary>
        /// Starts at -1, so CurrentMessage is null until the first successful ShowNextMessage moves
        /// the index to 0.
        /// </summary>
        private int _currentMessage = -1;

        /// <summary>
        /// Null until CheckMessages fills it; once set, CheckMessages returns early and the list is
        /// never reloaded.
        /// </summary>
        private List<MessageDisplay> _listMessages;
        private RelayCommand _rcNavigateExternal;

        public MessagePanelModel() {
        }

        // ************************************************************
        #region "Properties"

        public MessageDisplay CurrentMessage
        {
            // Null while the list is unloaded or the index lies outside it, such as the initial -1
            // or any index into an empty list.
            get { 
                if( _listMessages == null ) {
                    return null;
                } // if

                if( _currentMessage >= 0 && _currentMessage < _listMessages.Count ) {
                    return _listMessages[_currentMessage];
                } // if

                return null;
            }
        }

        public int MessageIndex
        {
            get { return _currentMessage; }
            set
            {
                // Ignored before the list is loaded, so the index cannot leave -1 then. Otherwise
                // the value is clamped to at least 0 and at most the list count, e.g. -4 becomes
                // 0.
                if( _listMessages == null ) {
                    return;
                }
                value = Math.Max(0, value);
                value = Math.Min(_listMessages.Count, value);
                // CurrentMessage is derived from the index, so it is notified only when the index
                // actually changed.
                if( SetAndNotify(ref _currentMessage, value )  ) {
                    RaisePropertyChanged(nameof(CurrentMessage) );
                }
            }
        }
        #endregion // "Properties"

        // ************************************************************
        #region "Services"

        public bool ShowNextMessage() {
            // With 3 messages, the index goes from -1 to 0 on the first call, then to 1 and 2, and
            // 2+1=3 wraps back to 0.
            if( CheckMessages() ) {
                int intCurrent = MessageIndex;
                intCurrent++;

                if( intCurrent >= _listMessages.Count ) {
                    intCurrent = 0;
                } // if

                MessageIndex = intCurrent;
                return true;
            } // if
            return false;
        }

        #endregion // "Services"

        // ************************************************************
        #region "Commands"

        public RelayCommand CommandNavigateExternal
        {
            get
            {
                // Created on first read and reused on every later read.
                return _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(
                        ActionNavigateExternal,
                        CanNavigateExternal
                    )
                );
            }
        }

        private void ActionNavigateExternal(object objParams) {
            string strURL = CurrentMessage?.LinkURL;

            if( !string.IsNullOrEmpty(strURL ) ) {
                ApplicationInstance.Current.Mediator.SendOne<MsgOpenLink>( this, new MsgOpenLink(strURL) );
            }
        }

        private bool CanNavigateExternal(object obj) {
            return CurrentMessage != null;
        }

        #endregion // "Commands"

        // ************************************************************
        #region "Support Methods"
        private bool CheckMessages() {
            if( _listMessages != null ) {
                return true;
            } // if

            // try to locate the messaging component
            IAppExternalProductService Messaging = ApplicationInstance.Current.Services.Locate<IAppExternalProductService>();

            // Triggers initialisation and reports that no messages are available yet; a later call
            // tries again.
            if( !Messaging.IsInitialised() ) {
                Messaging.StartInitialise();
                return false;
            } // if

            TokenProcessor Tokens = new TokenProcessor(new TokenResolverObject(new Boot.Product.Scripting.TokenSupplierProductEnv()));

            _listMessages = new List<MessageDisplay>(MessageDisplayHelper.FetchMessages(Messaging.ExternalProducts, Messaging, Tokens));
            // Asks WPF to re-query CanExecute, so controls bound to CommandNavigateExternal update
            // now that messages exist.
            CommandManager.InvalidateRequerySuggested();
            return true;
        }
        #endregion // "Support Methods"
    }
}
