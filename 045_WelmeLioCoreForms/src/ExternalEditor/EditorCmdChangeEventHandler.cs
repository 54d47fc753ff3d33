namespace WelmeLio.Core.Forms.ExternalEditor
{
	/// <summary>
	/// Event delegate for when the editor command list changes
	/// </summary>
	public delegate void EditorCmdChangeEventHandler(EditorCmdCollection sender, EditorCmdChangeEventArgs e);

	/// <summary>
	/// Describes the change in an editor command
	/// </summary>
    public enum EditorCmdChangeType
	{
		///<summary>The command was added</summary>
		Added,
		///<summary>The command is about to be removed</summary>
		Removing,
		///<summary>The command was removed</summary>
		Removed,
		///<summary>The command was changed</summary>
		Changed,
		///<summary>the list is about to be reset</summary>
		Reset
	};
}
