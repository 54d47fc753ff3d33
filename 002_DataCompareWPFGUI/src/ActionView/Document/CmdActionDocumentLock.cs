/*
 * Sets or toggles the user read-only lock on one side's document panel. The side and an optional
 * lock flag come from the parameter. Execute and CanExecute both refuse a panel with no document,
 * a page still processing, a read-only source, or a storage state other than Session or Invalid. A
 * null flag toggles the current ReadOnlyUser value, while a given flag is written to it directly.
 */
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Document.Constant;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;

namespace DataCompare.WPFGUI.ActionView.Document
{
    /// <summary>
    /// Render Document as read-only (Tree nodes)
    /// </summary>
    public class CmdActionDocumentLock: Engine.Actions.Shared.CmdActionBase
    {
        #region Constructors

        public CmdActionDocumentLock()
        { }

        #endregion

        #region Command Methods

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            bool? readWrite = ParameterHelper.ExtractLock(objParam);
            // The side is stored in Orientation before any check, so it is set even when Execute
            // returns early.
            Orientation = ParameterHelper.ExtractSide(objParam);
            DocumentContext dataContext = context?.ResolveSide(Orientation);
            IDocumentPanelData panel = dataContext?.Presenter as IDocumentPanelData;
            IPageCompare? page = (panel as IDocumentPanel)?.DocumentPage;
            if (panel?.DataDocument == null)
            {
                return null;
            }

            if (page.IsProcessing)
            {
                return null;
            }
            // combine inherent security (Read Only does not support Lock)
            if (panel.DataDocument.ReadOnlySource)
            {
                return null;
            }
            //   Applicable only for a normal session
            if (panel.DataDocument.StorageStatus != StorageState.Session &&
                panel.DataDocument.StorageStatus != StorageState.Invalid)
            {
                return null;
            }

            if (readWrite == null)
            {
                readWrite = !panel.ReadOnlyUser;
            }

            // The flag goes to ReadOnlyUser as is, so true locks the panel. With no flag, a locked
            // panel is unlocked and an unlocked one locked.
            panel.ReadOnlyUser = (bool)readWrite;
            return null;
        }

        /// <summary>
        /// Runs the same checks as Execute without changing anything.
        /// </summary>
        public static bool CanExecute(ActionContext context, object objParam)
        {
            bool? readWrite = ParameterHelper.ExtractLock(objParam);
            CommandSide side = ParameterHelper.ExtractSide(objParam);
            DocumentContext dataContext = context?.ResolveSide(side);
            IDocumentPanelData panel = dataContext?.Presenter as IDocumentPanelData;
            IPageCompare? page = (panel as IDocumentPanel)?.DocumentPage;
            if (panel?.DataDocument == null)
            {
                return false;
            }

            if (page.IsProcessing)
            {
                return false;
            }

            if (panel.DataDocument.ReadOnlySource)
            {
                return false;
            }
            //   Applicable only for a normal session
            if (panel.DataDocument.StorageStatus != StorageState.Session &&
                panel.DataDocument.StorageStatus != StorageState.Invalid)
            {
                return false;
            }

            if (readWrite == null)
            {
                return true;
            }

            // An explicit flag is only allowed when it would change the panel, so locking an
            // already locked panel returns false. A toggle request passes once the checks above
            // hold.
            return readWrite != panel.ReadOnlyUser;
        }

        #endregion
    }
}
