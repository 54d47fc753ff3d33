/*
 * Defines the shared routed commands for working with a data grid. They cover reshaping or
 * clearing the selection, copying as HTML, Markdown or column names, pasting in three modes,
 * zooming, and auto-sizing columns and rows. The twenty-three public static fields are assigned
 * once by the static constructor, which C# runs before the first access to any of them. The copy
 * commands come in pairs: one acts on the current selection and an 'All' form acts on the whole
 * document.
 */
using WelmeLio.Core.WPFGUI.Command.Model;
using System;

namespace DataCompare.WPFGUI.Commands
{
	public static class GridViewCommands
	{
		#region Routed Commands

		/// <summary>
		/// SelectRow, SelectColumn and SelectCells reshape the current selection, per their help
		/// text, rather than choosing new cells: they widen it to whole rows or columns, or convert
		/// it back to cells.
		/// </summary>
		public static RoutedVALMEMEXCommand SelectRow;

		public static RoutedVALMEMEXCommand SelectColumn;

		public static RoutedVALMEMEXCommand SelectCells;

		public static RoutedVALMEMEXCommand SelectAll;

		public static RoutedVALMEMEXCommand SelectNone;

		/// <summary>
		/// Each HTML and Markdown pair shares one image key between its selection form and its All
		/// form.
		/// </summary>
		public static RoutedVALMEMEXCommand CopyHTML;

		public static RoutedVALMEMEXCommand CopyHTMLAll;

		public static RoutedVALMEMEXCommand CopyMarkdown;

		public static RoutedVALMEMEXCommand CopyMarkdownAll;

		/// <summary>
		/// Column Names and Column Name List differ, per help text, in that the List form puts one
		/// name per line. In each pair the selection form uses the plain edit image and the All
		/// form the filled one.
		/// </summary>
		public static RoutedVALMEMEXCommand CopyColumnNames;

		public static RoutedVALMEMEXCommand CopyColumnNamesAll;

		public static RoutedVALMEMEXCommand CopyColumnNameList;

		public static RoutedVALMEMEXCommand CopyColumnNameListAll;

		/// <summary>
		/// Insert pastes at the current position and Append at the end of the Document. Transparent
		/// leaves a target cell unchanged wherever the clipboard source value is empty.
		/// </summary>
		public static RoutedVALMEMEXCommand PasteInsert;

		public static RoutedVALMEMEXCommand PasteAppend;

		public static RoutedVALMEMEXCommand PasteTransparent;

		/// <summary>
		/// Declared in Reset, In, Out order but constructed In, Out, Reset; each field is assigned
		/// independently, so the order does not matter.
		/// </summary>
		public static RoutedVALMEMEXCommand ZoomReset;

		public static RoutedVALMEMEXCommand ZoomIn;

		public static RoutedVALMEMEXCommand ZoomOut;

		/// <summary>
		/// Per its help text, column width is sized only from the visible rows, not from every row
		/// in the Document.
		/// </summary>
		public static RoutedVALMEMEXCommand AutoSizeColumnWidth;

		/// <summary>
		/// The three row-height modes differ per help text. Single sets every row to one line,
		/// Multi counts the lines in each row's cells, and Wrap measures the cell contents.
		/// </summary>
		public static RoutedVALMEMEXCommand AutoSizeRowHeightSingle;

		public static RoutedVALMEMEXCommand AutoSizeRowHeightMulti;

		public static RoutedVALMEMEXCommand AutoSizeRowHeightWrap;

		#endregion Routed Commands

		#region Constructors

		/// <summary>
		/// Builds every command with an object initializer that sets both ImageResource and
		/// HelpText, and passes this class as owner type.
		/// </summary>
		static GridViewCommands()
		{
			SelectRow = new RoutedVALMEMEXCommand("Select Row", "Select: Row", typeof(GridViewCommands))
			{ ImageResource = "tool-select-single-row", HelpText = "Expand the current selection to the entire Row(s)." };

			SelectColumn = new RoutedVALMEMEXCommand("Select Column", "Select: Column", typeof(GridViewCommands))
			{ ImageResource = "tool-select-single-column", HelpText = "Expand the current selection to the entire Column(s)." };

			SelectCells = new RoutedVALMEMEXCommand("Select Cells", "Select: Cells", typeof(GridViewCommands))
			{ ImageResource = "tool-select-rectangle", HelpText = "Convert the current selection from Row(s)/Column(s) to Cell(s)." };

			SelectAll = new RoutedVALMEMEXCommand("Select All", "Select: All", typeof(GridViewCommands))
			{ ImageResource = "select-all", HelpText = "Select the entire contents of the Document." };

			SelectNone = new RoutedVALMEMEXCommand("Select None", "Select: None", typeof(GridViewCommands))
			{ ImageResource = "select-none", HelpText = "Clear the Documents current selection." };

			CopyHTML = new RoutedVALMEMEXCommand("Selection as HTML", "Copy: HTML", typeof(GridViewCommands))
				{ ImageResource = "clipboard-copy-blank-format-html", HelpText = "Copy the current selection to the clipboard in HTML format." };

			CopyHTMLAll = new RoutedVALMEMEXCommand("Document as HTML", "Copy: HTML - All", typeof(GridViewCommands))
				{ ImageResource = "clipboard-copy-blank-format-html", HelpText = "Copy the document to the clipboard in HTML format." };

			CopyMarkdown = new RoutedVALMEMEXCommand("Selection as Markdown", "Copy: Markdown", typeof(GridViewCommands))
				{ ImageResource = "clipboard-copy-note", HelpText = "Copy the current selection to the clipboard in Markdown format." };

			CopyMarkdownAll = new RoutedVALMEMEXCommand("Document as Markdown", "Copy: Markdown - All", typeof(GridViewCommands))
				{ ImageResource = "clipboard-copy-note", HelpText = "Copy the document to the clipboard in Markdown format." };

			CopyColumnNames = new RoutedVALMEMEXCommand("Copy Column Names", "Copy: Column Names", typeof(GridViewCommands))
			{ ImageResource = "clipboard-copy-blank-edit", HelpText = "Copy the names of the selected columns to the clipboard." };

			CopyColumnNamesAll = new RoutedVALMEMEXCommand("Copy All Column Names", "Copy: Column Names - All", typeof(GridViewCommands))
			{ ImageResource = "clipboard-copy-blank-edit-filled", HelpText = "Copy the names of all the columns to the clipboard." };

			CopyColumnNameList = new RoutedVALMEMEXCommand("Copy Column Name List", "Copy: Column Name List", typeof(GridViewCommands))
			{ ImageResource = "clipboard-copy-blank-edit", HelpText = "Copy the names of the selected columns to the clipboard, line separated."};

			CopyColumnNameListAll = new RoutedVALMEMEXCommand("Copy All Column Name List", "Copy: Column Name List - All", typeof(GridViewCommands))
			{ ImageResource = "clipboard-copy-blank-edit-filled", HelpText = "Copy the names of all the columns to the clipboard, line separated."};

			PasteInsert = new RoutedVALMEMEXCommand("Paste Insert", "Paste: Insert", typeof(GridViewCommands))
				{ ImageResource = "clipboard-arrow-left-2", HelpText = "Paste the contents of the clipboard into the Document at the current position in the Document." };

			PasteAppend = new RoutedVALMEMEXCommand("Paste Append", "Paste: Append", typeof(GridViewCommands))
			{ ImageResource = "clipboard-arrow-down-2", HelpText = "Paste the contents of the clipboard into the Document at the end of the Document." };

			// This is the only paste mode whose help text mentions empty source values; the other
			// two overwrite the target range.
			PasteTransparent = new RoutedVALMEMEXCommand("Paste Transparent", "Paste: Transparent", typeof(GridViewCommands))
			{ ImageResource = "clipboard-cleanup", HelpText = "Paste the contents of the clipboard into the Document but don't overwrite if the source is empty."};

			// The three zoom commands are given an empty HelpText, while every other command in
			// this class carries a description.
			ZoomIn = new RoutedVALMEMEXCommand("Zoom In", "Zoom: In", typeof(GridViewCommands))
				{ ImageResource = "zoom-in", HelpText = string.Empty};

			ZoomOut = new RoutedVALMEMEXCommand("Zoom Out", "Zoom: Out", typeof(GridViewCommands))
				{ ImageResource = "zoom-out", HelpText = string.Empty};

			ZoomReset = new RoutedVALMEMEXCommand("Zoom Reset", "Zoom: Reset", typeof(GridViewCommands))
				{ ImageResource = "zoom-cancel", HelpText = string.Empty};

			// Uses the 'Auto Size:' group prefix shared by the three row-height commands that
			// follow.
			AutoSizeColumnWidth = new RoutedVALMEMEXCommand("Auto Size Column Width", "Auto Size: Column Width", typeof(GridViewCommands))
				{ ImageResource = "cell-size-width", HelpText = "Automatically change the column width of the visible rows to the cell contents."};

			AutoSizeRowHeightSingle = new RoutedVALMEMEXCommand("Auto Size Row Height - Single", "Auto Size: Row Height - Single", typeof(GridViewCommands))
				{ ImageResource = "cell-size-height-cancel-2", HelpText = "Set the height of all rows to a single line."};

			AutoSizeRowHeightMulti = new RoutedVALMEMEXCommand("Auto Size Row Height - Multi", "Auto Size: Row Height - Multi", typeof(GridViewCommands))
				{ ImageResource = "cell-size-height-list", HelpText = "Calculate the row height from the number of lines in its cells."};

			AutoSizeRowHeightWrap = new RoutedVALMEMEXCommand("Auto Size Row Height - Wrap", "Auto Size: Row Height - Wrap", typeof(GridViewCommands))
				{ ImageResource = "cell-size-height", HelpText = "Calculate the row height from the contents of its cells."};
		}
		#endregion Constructors
	}
}
