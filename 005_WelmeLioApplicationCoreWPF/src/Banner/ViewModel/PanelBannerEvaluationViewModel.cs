/*
 * Backs the evaluation banner. It shows company and product names from AppEnvironment, a message
 * with built-in fallback text, and the days left on the primary license. Its "proeval" command
 * shows the add-license dialog through the mediator and stores any license it returns. The
 * external command opens a link translated from a code. The IMessageBanner interface reads and
 * writes the same message as the Message property, so change notifications and the fallback text
 * apply to both.
 */
using WelmeLio.ApplicationCore.WPF.Areas.EnterLicense.Messages;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.ApplicationCore.WPF.Banner.ViewModel {
    public class PanelBannerEvaluationViewModel : BaseComponentViewModel, Interfaces.IMessageBanner {
        MessagePanelModel _messagePanel;
        /// <summary>
        /// Empty means no custom message has been set; HaveMessage is then false, though Message
        /// still returns the fallback text.
        /// </summary>
        string _strEvalMessage = string.Empty;
        RelayCommand _rcNavigateInternal;
        RelayCommand _rcNavigateExternal;

        public PanelBannerEvaluationViewModel() {
            _messagePanel = new MessagePanelModel();
        }

        #region Properties for binding

        public MessagePanelModel MessagePanel {
            get {
                return _messagePanel;
            }
        }

        public string CompanyName {
            get {
                return AppEnvironment.CompanyName;
            }
        }

        public string ProductName {
            get {
                return AppEnvironment.ProductName;
            }
        }

        public string Message {
            get {
                // The fallback is shown only while no custom text is set; setting null or empty
                // brings it back.
                if (string.IsNullOrEmpty(_strEvalMessage)) {
                    return "Free 30 day trial of Pro version available!";
                }
                return _strEvalMessage;
            }
            set {
                // HaveMessage is derived from the same field, so it is re-notified only when the
                // setter reports a change.
                if (SetAndNotify(ref _strEvalMessage, value, nameof(Message))) {
                    RaisePropertyChanged(nameof(HaveMessage));
                }
            }
        }

        string Interfaces.IMessageBanner.LiteMessage {
            get => Message;
            set => Message = value;
        }

        public bool HaveMessage {
            get {
                return !string.IsNullOrEmpty(_strEvalMessage);
            }
        }

        /// <summary>Days remaining for primary license.</summary>
        public int DaysRemaining {
            get {
                var license = AppLicenses.PrimaryLicense;
                // With no primary license this gives 0, the same as a license expiring today.
                return license?.DaysToExpire ?? 0;
            }
        }
        #endregion

        #region Bindable command properties
        public RelayCommand CommandNavigateInternal {
            get {
                return _rcNavigateInternal ?? (_rcNavigateInternal = new RelayCommand(ActionNavigateInternal));
            }
        }

        public RelayCommand CommandNavigateExternal {
            get {
                return _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(ActionNavigateExternal, CanNavigateExternal));
            }
        }
        #endregion

        private void ActionNavigateInternal(object objParams) {
            if (objParams is string param) {
                // Only "proeval" is handled; any other parameter is ignored.
                if (param == "proeval") {
                    MsgShowAddLicense msgToken = new MsgShowAddLicense();
                    ZoneApplication.Current.Mediator.SendOne(this, msgToken);
                    // If user entered a license, we can store it.
                    if (msgToken.License != null) {
                        // License is read after SendOne returns, so the handler must fill the
                        // message during the send.
                        AppLicenses.Licenses.AddLicense(msgToken.License);
                    }
                }
            }
        }

        private void ActionNavigateExternal(object objParams) {
            // A non-string parameter becomes null; no message is sent when the translation is null
            // or empty.
            var urlLink = AppLicenses.TranslateLinkCode(objParams as string);
            if (!string.IsNullOrEmpty(urlLink)) {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(urlLink));
            }
        }

        private bool CanNavigateExternal(object obj) {
            // Disabled when AppProduct is missing, before the primary license is checked.
            if (AppProduct == null) return false;
            return (AppLicenses.PrimaryLicense != null);
        }
    }
}
