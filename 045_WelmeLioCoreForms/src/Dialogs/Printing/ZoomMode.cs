namespace WelmeLio.Core.Forms.Dialogs.Printing
{
	/// <summary>
	/// Modes of scaling when previewing
	/// </summary>
	public enum ZoomMode
	{
		///<summary>Basis viewing</summary>
		ActualSize,
		///<summary>Scale to the full height of the preview</summary>
		FullPage,
		///<summary>Scale to the width</summary>
		PageWidth,
		///<summary>Show the equivilent of two pages for comparison</summary>
		TwoPages,
		///<summary>Specifies the user provided scale</summary>
		Custom
	}
}
