/*
 * Changes the font size of both presenters one point at a time, or resets it to the base size, and
 * then auto-sizes both sides' columns. The current size and the base size are read from the active
 * side and applied to both sides, so afterwards the two sides share one size even if they differed
 * before. CanExecute lets zoom in run below base plus 10 points and zoom out run above base minus
 * 6, and allows reset only when the size is not already at base.
 */
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Actions.Shared;
using WelmeLio.Core.MVVM.Extensions;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Constant;
using TView = WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views.View;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;

namespace DataCompare.Engine.Actions.Direct.GridView
{
    public class CmdActionZoom : CmdActionBase
    {
        public CmdActionZoom()
        {

        }
        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }

            // Reset is the default and is also the case that leaves sz at the base size.
            ZoomDirection direction = objParam.GetParameter<ZoomDirection>(ZoomDirection.Reset);
            double sz = context.ResolveSide().Presenter.GetBaseFontSizePoints();
            switch (direction)
            {
                case ZoomDirection.Reset:
                    break;
                case ZoomDirection.In:
                    // Each step starts from the active side's current size, not from the base.
                    // With base 10 and current 13, In gives 14 and Out gives 12.
                    sz = context.ResolveSide().Presenter.GetFontSizePoints() + 1;
                    break;
                case ZoomDirection.Out:
                    sz = context.ResolveSide().Presenter.GetFontSizePoints() - 1;
                    break;
            }

            context.SideLeft.Presenter.SetFontSizePoints(sz);
            context.SideRight.Presenter.SetFontSizePoints(sz);

            context.SideLeft.Presenter.AutoSizeColumns(true);
            context.SideRight.Presenter.AutoSizeColumns(true);

            return null;
        }
        public static bool CanExecute(ActionContext context, object objParam)
        {
            if (context?.ResolveSide()?.Presenter == null) return false;
            ZoomDirection direction = objParam.GetParameter<ZoomDirection>(ZoomDirection.Reset);
            double sz = context.ResolveSide().Presenter.GetBaseFontSizePoints();
            switch (direction)
            {
                case ZoomDirection.In:
                    // With base 10, In is allowed while the current size is below 20 and Out while
                    // it is above 4, so one-point steps from the base stay between 4 and 20.
                    return context.ResolveSide().Presenter.GetFontSizePoints() < (sz + 10);
                case ZoomDirection.Out:
                    return context.ResolveSide().Presenter.GetFontSizePoints() > (sz - 6);
                case ZoomDirection.Reset:
                    return context.ResolveSide().Presenter.GetFontSizePoints() != sz;
            }
            // A direction outside the three cases is allowed, and Execute then applies the base
            // size.
            return true;
        }
    }
}
