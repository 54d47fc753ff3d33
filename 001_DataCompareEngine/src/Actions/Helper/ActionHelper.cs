/*
 * Extension checks that actions use to decide whether the active side, or a named side, can be
 * read, edited or saved, together with a cached license service lookup and a summary builder for
 * edit captures. The ActionContext checks walk from the resolved side to its presenter and data
 * view, and most of them also refuse a presenter that is processing. They then defer to the
 * DataDocument checks, which look at the storage state and the read-only flag.
 * MakeCaptureChangeMessage writes one line for each non-zero column, row and cell count of a
 * capture.
 */
using System.Linq;
using System.Text;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Contract;
using DataCompare.Engine.Document;
using DataCompare.Engine.Document.Constant;
using DataCompare.Engine.Document.Interface;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Helper
{
    public static class ActionHelper
    {
        /// <summary>
        /// Looked up on first access and cached; a null result from the locator is not kept, so
        /// later reads try the lookup again.
        /// </summary>
        private static IDataCompareLicenseService _localLicenseService;
        public static IDataCompareLicenseService LocalLicenseService
        {
            get
            {
                if (_localLicenseService == null)
                {
                    _localLicenseService = ApplicationInstance.Current.Services.Locate<IDataCompareLicenseService>();
                }
                return _localLicenseService;
            }
        }

        #region ActionContext

        public static bool HasCompareDocument(this ActionContext context)
        {
            // A null context counts as having no compare document, and the edit actions refuse to
            // run when one is present.
            if (context?.CompareDocument == null)
            {
                return false;
            }

            return true;
        }

        public static bool CheckContextViewAsync(this ActionContext context)
        {
            // Checks only that a presenter and a data view exist; unlike CanEditAll, it ignores
            // IsProcessing and the document state.
            if (context?.ResolveSide()?.Presenter == null) return false;

            if (context.ResolveSide().Presenter?.DocumentView?.DataView == null) return false;

            return true;
        }

        public static bool CanEditAll(this ActionContext context)
        {
            if (context?.ResolveSide()?.Presenter == null) return false;

            if (context.ResolveSide().Presenter?.DocumentView?.DataView == null) return false;

            // A presenter that is busy processing blocks editing even when the document itself
            // could be edited.
            if (context.ResolveSide().Presenter.IsProcessing) return false;

            return CanEdit(context.ResolveSide().Document);
        }

        /// <summary>
        /// The same chain as the method above, applied to an explicitly named side instead of the
        /// resolved one.
        /// </summary>
        public static bool CanEditAll(this ActionContext context, Constant.CommandSide commandSide)
        {
            if (context?.ResolveSide(commandSide)?.Presenter == null) return false;

            if (context.ResolveSide(commandSide).Presenter?.DocumentView?.DataView == null) return false;

            if (context.ResolveSide(commandSide).Presenter.IsProcessing) return false;

            return CanEdit(context.ResolveSide(commandSide).Document);
        }

        public static bool CanReadAll(this ActionContext context)
        {
            if (context?.ResolveSide()?.Presenter == null) return false;

            if (context.ResolveSide().Presenter?.DocumentView?.DataView == null) return false;

            if (context.ResolveSide().Presenter.IsProcessing) return false;

            return CanRead(context.ResolveSide().Document);
        }

        /// <summary>
        /// The same as CanReadAll except that reading is still allowed while the presenter is
        /// processing.
        /// </summary>
        public static bool CanReadAll_Processing(this ActionContext context)
        {
            if (context?.ResolveSide()?.Presenter == null) return false;

            if (context.ResolveSide().Presenter?.DocumentView?.DataView == null) return false;

            return CanRead(context.ResolveSide().Document);
        }

        public static bool CanReadView(this ActionContext context)
        {
            if (context?.ResolveSide()?.Presenter == null) return false;

            if (context.ResolveSide().Presenter?.DocumentView?.DataView == null) return false;

            if (context.ResolveSide().Presenter.IsProcessing) return false;

            // A data view that is a ViewTable is refused, so this check passes only for other view
            // types.
            if (context.ResolveSide().Presenter.DocumentView.DataView is ViewTable) return false;

            return CanRead(context.ResolveSide().Document);
        }
        #endregion

        #region DataDocument

        public static bool CanEdit(this DataDocument dataDocument)
        {
            if (dataDocument == null) return false;
            if (dataDocument.ReadOnly) return false;
            // Loading, CheckingLicense and Loaded all block editing, and any state not listed here
            // allows it.
            switch (dataDocument.StorageStatus)
            {
                case StorageState.Loading:
                case StorageState.CheckingLicense:
                case StorageState.Loaded:
                    return false;
            }

            return true;
        }
        public static bool CanRead(this DataDocument dataDocument)
        {
            if (dataDocument == null) return false;
            // Only Loading and CheckingLicense block reading, so a Loaded document can be read but
            // not edited.
            switch (dataDocument.StorageStatus)
            {
                case StorageState.Loading:
                case StorageState.CheckingLicense:
                    return false;
            }

            return true;
        }
        public static bool CanSave(this DataDocument dataDocument, bool newDocument)
        {
            if (dataDocument == null) return false;
            // A new document can be saved even when it is read-only; the storage-state rules match
            // CanEdit.
            if (!newDocument && dataDocument.ReadOnly) return false;
            switch (dataDocument.StorageStatus)
            {
                case StorageState.Loading:
                case StorageState.CheckingLicense:
                case StorageState.Loaded:
                    return false;
            }

            return true;
        }
        #endregion

        #region IEditCapture

        public static string MakeCaptureChangeMessage(this IEditCapture editCapture, string verb, string defaultMessage)
        {
            // A capture with ChangeCount 0 returns defaultMessage unchanged; ChangeCount is not
            // rebuilt from the three separate counts.
            if (editCapture.ChangeCount == 0)
                return defaultMessage;

            StringBuilder sbResult = new StringBuilder();

            // Each non-zero count adds "N <kind> <verb>." on its own line; for example, 2 columns
            // and 5 cells with the verb "deleted" give "2 columns deleted." and "5 cells deleted."
            // on two lines. If ChangeCount is non-zero but all three counts are 0, the result is
            // an empty string.
            if (editCapture.ColumnChangeCount > 0)
            {
                sbResult.Append(editCapture.ColumnChangeCount);
                sbResult.Append(" columns ");
                sbResult.Append(verb);
                sbResult.Append(".");
            }

            if (editCapture.RowChangeCount > 0)
            {
                if (sbResult.Length > 0)
                {
                    sbResult.AppendLine();
                }
                sbResult.Append(editCapture.RowChangeCount);
                sbResult.Append(" rows ");
                sbResult.Append(verb);
                sbResult.Append(".");
            }

            if (editCapture.CellChangeCount > 0)
            {
                if (sbResult.Length > 0)
                {
                    sbResult.AppendLine();
                }
                sbResult.Append(editCapture.CellChangeCount);
                sbResult.Append(" cells ");
                sbResult.Append(verb);
                sbResult.Append(".");
            }

            return sbResult.ToString();
        }

        #endregion
    }
}
