/*
 * Offers the rule-applying action under the display name Replace, with all of CmdActionApplyRule's
 * behaviour, default scope and header and body settings inherited unchanged.
 */
using System.ComponentModel;
using DataApp.Shared.Engine.DataClean.Processors.Operation;
using DataApp.Shared.WPFGUI.EditorDataCleaner;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Macro
{
    [DisplayName("Replace")]
    public class CmdActionApplyRuleReplace : CmdActionApplyRule
    {
        /// <summary>
        /// The empty constructor still runs the base constructor, so the defaults are
        /// whole-document scope with the body only.
        /// </summary>
        public CmdActionApplyRuleReplace()
        {
        }
    }
}
