/*
 * Handles an error by showing a modal error dialog for the exception, with the current forms
 * context's primary license attached and no owner window.
 */
using System;
using WelmeLio.ApplicationCore.Boot.Architecture.ErrorHandling;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Forms.Dialogs;

namespace WelmeLio.ApplicationCore.Forms.ErrorHandlers
  {
  /// <summary>
  /// Popup Error message dialog
  /// </summary>
  public class ErrorDialog : IErrorHandler
    {
    void IErrorHandler.ProcessError(Exception expError)
      {
      Dialogs.ErrorDialog errorDialog = new Dialogs.ErrorDialog(expError);
      License licCurrent = ExecutionContextForm.Current.PrimaryLicense;
      errorDialog.ProductLicense = licCurrent;
      // Blocks until the user closes the dialog.
      errorDialog.ShowDialog(null);
      }
    }
  }
