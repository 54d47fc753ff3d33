/*
 * Opens the template manager as a modal dialog in template-management mode, owned by the form that
 * holds the command's target control, and returns focus to that form when the dialog closes.
 */
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.DynamicTable.GUI.Dialogs;
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
	public class CmdManageTemplates : ICommand
	{
		private CmdManageTemplates() { }

		#region ICommand Members
		public bool Execute(ITarget target, object[] aobjParams)
		{
            Form frmParent = Shared.FindForm(target.Control);
			using (Form_TemplateManage frmTempManage = new Form_TemplateManage())
			{
                frmTempManage.Mode = Form_TemplateManage.FormMode.TemplatesManage;
				// The dialog borrows the parent form's icon.
				frmTempManage.Icon = frmParent.Icon;
				frmTempManage.ShowDialog(frmParent);
			}

            // Runs after the using block has disposed the dialog, so the parent is reactivated
            // once the dialog is gone.
            frmParent.Activate();

			return true;
		}
		#endregion
	}
}
