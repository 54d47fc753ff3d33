// Forms
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.Forms.CommandStructure.Commands;
using WelmeLio.Core.Forms.CommandStructure.Extension;

using WelmeLio.Core.DynamicTable.GUI.Dialogs;
using WelmeLio.Core.DynamicTable.ReportSource.Views;

namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
	public class CmdFindNextView : CmdFindNext
	{
        #region ICommand Members
        /// <summary>
        /// Parameter 0 must be a GridSearchInstance whose target grid is bound to a ViewTable;
        /// GetParameterAt falls back to null when it is absent.
        /// </summary>
        public override bool Execute(ITarget target, object[] aobjParams)
		{
            GridSearchInstance gsi = aobjParams.GetParameterAt<GridSearchInstance>(0, null);
            if (gsi != null)
            {
                ViewTable vt = gsi.Target.DataSource as ViewTable;
                if (vt != null)
                {
                    // Returns true once OnFindNext has been called, whatever the search finds;
                    // false only when the parameter or the ViewTable source is missing.
                    gsi.OnFindNext();
                    return true;
                }
            }
			return false;
		}
		#endregion
	}
}
