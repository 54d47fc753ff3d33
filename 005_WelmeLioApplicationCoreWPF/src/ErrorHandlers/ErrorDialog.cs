/*
 * Shows each processed error in a modal application error dialog. The call blocks until the user
 * closes it.
 */
using System;
using WelmeLio.ApplicationCore.Boot.Architecture.ErrorHandling;
using WelmeLio.ApplicationCore.WPF.Areas.ApplicationError;

namespace WelmeLio.ApplicationCore.WPF.ErrorHandlers
{
    public class ErrorDialog : IErrorHandler
    {
        void IErrorHandler.ProcessError(Exception expError)
        {
            // The nested initializer sets Error on the dialog's existing ViewModel instead of
            // creating a new view model.
            new DialogApplicationError {ViewModel = {Error = expError}}.ShowDialog();
        }
    }
}
