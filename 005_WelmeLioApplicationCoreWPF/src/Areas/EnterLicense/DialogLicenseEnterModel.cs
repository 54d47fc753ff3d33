/*
 * View model for the license-entry dialog: text pasted or typed in is cleaned, parsed into a
 * License, and checked for the allowed product code. Each new certificate goes through
 * UpdateState, which chooses a single prompt or error message and raises the read-only Message,
 * ShowMessage and ShowError properties. The parsed license is mirrored into a LicenseViewModel for
 * display. The dialog's Add operation is allowed only for a signed, valid license with an allowed
 * product code.
 */
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using Constants = WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using License = WelmeLio.ApplicationCore.Boot.Product.Licensing.License;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.ApplicationCore.WPF.Component.ViewModel;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.Core.Text.Helper;
using System.Text.RegularExpressions;


namespace WelmeLio.ApplicationCore.WPF.Areas.EnterLicense
{
    public class DialogLicenseEnterModel : BaseWindowViewModel
    {
        private string _strCertificate;
        private readonly LicenseViewModel _licenseViewModel;
        private License _licenseNew;
        private string _strMessage = string.Empty;
        private bool _bError;
        private RelayCommand _rcPaste;

        public DialogLicenseEnterModel()
        {
            _licenseViewModel = new LicenseViewModel();
            // Passes false, so no change notifications are raised while the constructor sets the
            // initial prompt.
            UpdateState(false);
        }

        #region External Properties
        public string Certificate
        {
            get { return _strCertificate; }
            set
            {
                // The value is cleaned before the comparison, so text that differs only in
                // whitespace or the begin/end markers causes no re-parse.
                value = CleanCertificate(value);
                if (!Equals(_strCertificate, value))
                {
                    _strCertificate = value;
                    // The parsed license is assigned before UpdateState runs, because UpdateState
                    // decides its message from the result.
                    License = License.FromCertificate(_strCertificate, true);
                    UpdateState(true);
                    RaisePropertyChanged("Certificate");
                }
            }
        }
        public License License
        {
            get { return _licenseNew; }
            set
            {
                if (!Equals(_licenseNew, value))
                {
                    // The display model is cleared whenever a previous license existed, so
                    // assigning null leaves it empty.
                    if(_licenseNew != null)
                        _licenseViewModel.License = null;

                    _licenseNew = value;

                    if (_licenseNew != null)
                        _licenseViewModel.License = _licenseNew;
                }
            }
        }
        public LicenseViewModel LicenseModel
        {
            get { return _licenseViewModel; }
        }
        public bool? CorrectProduct
        {
            get 
            {
                if (_licenseNew == null)
                    return null;
                // Null when nothing parsed; otherwise whether the license's product code is
                // allowed.
                return AppLicenses.ShouldAllowProductCode(_licenseNew.ProductCode);
            }
        }
        public string Message
        {
            get { return _strMessage; }
        }
        public bool ShowMessage
        {
            get { return !string.IsNullOrEmpty(_strMessage); }
        }
        public bool ShowError
        {
            get { return _bError; }
        }
        #endregion

        #region External Methods

        public bool? CompleteOperation(string parameter)
        {
            // "Add" returns true and keeps the parsed license; any other parameter discards the
            // license and returns false.
            if (parameter == "Add")
                return true;
            License = null;
            return false;
        }

        public bool CanCompleteOperation(string parameter)
        {
            // Add needs a parsed license whose status is SignedValid and whose product code is
            // allowed; every other parameter is always allowed.
            if (parameter == "Add")
                return _licenseNew != null && _licenseNew.Status == Constants.LicenseStatus.SignedValid && AppLicenses.ShouldAllowProductCode(_licenseNew.ProductCode);
            return true;
        }

        public void ResetResult()
        {
            License = null;
        }
        #endregion

        #region Data Commands

        public RelayCommand CommandPaste
        {
            get { return _rcPaste ?? (_rcPaste = new RelayCommand(ActionPaste, ActionCanPaste)); }
        }
        private void ActionPaste(object objParams)
        {
            string certificate = ClipboardHelper.GetClipboardText();
            // Empty clipboard text is ignored, so an existing certificate is not wiped.
            if (!string.IsNullOrEmpty(certificate))
                Certificate = certificate;
        }
        private bool ActionCanPaste(object objParams)
        {
            return ClipboardHelper.HasText();
        }
        #endregion

        #region Internal Methods
        private void UpdateState(bool bNotify)
        {
            // Message and error are reset first; a parsed license for an allowed product falls
            // through every branch and leaves both empty.
            _strMessage = string.Empty;
            _bError = false;

            if (string.IsNullOrEmpty(_strCertificate))
            {
                _strMessage = "Please copy the license certificate, and paste it into the box to the left.";
                // Clearing the license here keeps an empty certificate from leaving an older parse
                // on display.
                License = null;
            }
            else if (_licenseNew == null)
            {
                _strMessage = "The text to the left does not appear to be a valid license.";
                _bError = true;
            }

            else if (!AppLicenses.ShouldAllowProductCode(_licenseNew.ProductCode))
            {
                _strMessage = "This is a license for another product.";
                _bError = true;
            }

            // Message, ShowMessage and ShowError have no setters, so their notifications are
            // raised here by hand.
            if (bNotify)
            {
                RaisePropertyChanged("ShowError");
                RaisePropertyChanged("Message");
                RaisePropertyChanged("ShowMessage");
            }
        }

        private string CleanCertificate(string strCertificate)
        {
            if (string.IsNullOrWhiteSpace(strCertificate))
                return string.Empty;
            // Strips a leading "-- begin license --" and a trailing "-- end license --" marker,
            // then removes every whitespace character. For example, "-- begin license --\nAB
            // CD\n-- end license --" becomes "ABCD". Matching is case-sensitive, so only
            // lower-case markers are stripped.
            string strClean = Regex.Replace(
                Regex.Replace(
                    Regex.Replace(
                        strCertificate,
                    @"^\s*--\s*begin\s*license\s*--\s*", string.Empty),
                @"\s*--\s*end\s*license\s*--\s*$", string.Empty),
            @"\s*", string.Empty);
            return strClean;
        }
        #endregion
    }
}
