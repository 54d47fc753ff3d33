/*
 * Wraps a modal license-entry form: the product code is taken from the current execution context
 * at construction, the form is shown, and on OK the entered license is added to that context's
 * license collection. An exception while adding is stored, the result becomes Abort, and the
 * message is shown in a message box unless ShowError is false.
 */
using System;
using System.Windows.Forms;
using WelmeLio.Core;
using WelmeLio.Core.Forms;

namespace WelmeLio.ApplicationCore.Forms.Dialogs
{
    public class AddLicenseDialog
    {
        readonly string _strProductCode;
        bool _bShowError = true;

        /// <summary>
        /// Holds the exception from the last add attempt and is cleared at the start of each
        /// ShowDialog call.
        /// </summary>
        private Exception _expError = null;

        public AddLicenseDialog()
        {
            // Read once here, so later changes to the context's product code don't reach this
            // dialog.
            _strProductCode = ExecutionContextForm.Current.ProductCode;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AddLicenseDialog"/> should show an error.
        /// </summary>
        /// <value><c>true</c> if show error; otherwise, <c>false</c>.</value>
        public bool ShowError
        {
            get { return _bShowError; }
            set { _bShowError = value; }
        }

        /// <summary>
        /// Shows the dialog modal.
        /// </summary>
        /// <param name="frmParent">The parent form.</param>
        /// <returns>The dialog result.</returns>
        public DialogResult ShowDialog(Form frmParent)
        {
            DialogResult _drResult = DialogResult.Cancel;
            _expError = null;
            using (AddLicenseDialogForm _fmAddLicense = new AddLicenseDialogForm(this))
            {
                _fmAddLicense.ProductCode = _strProductCode;
                _fmAddLicense.Owner = frmParent;
                _drResult = _fmAddLicense.ShowDialog(frmParent);
                if (_drResult == DialogResult.OK)
                {
                    // OK with no license skips the add and still returns OK.
                    if (_fmAddLicense.License != null)
                    {
                        try
                        {
                            ExecutionContextForm.Current.Licenses.AddLicense(_fmAddLicense.License);
                        }
                        catch (Exception _expAddLicense)
                        {
                            _expError = _expAddLicense;
                            // Abort tells callers that the user confirmed but the license was not
                            // added.
                            _drResult = DialogResult.Abort;
                        }
                    }
                }

                // With ShowError false, a failure shows only as the Abort result.
                if (_expError != null && _bShowError)
                {
                    MessageBox.Show(frmParent, "The following error occured whilst adding the license:\n\n" + _expError.Message + ".", "Lumen Editor Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }

            return _drResult;
        }

    }
}
