/*
 * WPF binding validation rule that rejects empty input unless AllowEmpty is set. It passes any
 * other text to URLHelper.IsValidURL and returns an error message when that check fails.
 */
using WelmeLio.Core.WEB.Common;
using System.Globalization;
using System.Windows.Controls;

namespace WelmeLio.Core.WPFGUI.Areas.OpenLink.Validation
{
    public class URLValidationRule : ValidationRule
    {
        #region Fields

        private bool _bAllowEmpty;

        #endregion Fields

        #region Properties

        public bool AllowEmpty
        {
            get { return _bAllowEmpty; }
            set { _bAllowEmpty = value; }
        }

        #endregion Properties

        #region Public Methods

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A non-string value becomes null here and is judged as empty.
            string strInput = value as string;

            if (string.IsNullOrEmpty(strInput))
            {
                if (_bAllowEmpty == false)
                    return new ValidationResult(false, "URL is empty.");
            }
            else if (false == URLHelper.IsValidURL(strInput))
            {
                return new ValidationResult(false, "URL is invalid.");
            }

            // Reached for valid URLs and, when AllowEmpty is true, for empty input.
            return new ValidationResult(true, null);
        }

        #endregion Public Methods
    }
}
