/*
 * Builds a small fixed sample preview table with three columns and four rows. Each cell holds a
 * string naming its row and column, so row 1, column 2 holds "R1C2".
 */
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;

public class PreviewData
{
	public static PreviewTable CreateStore()
	{
		PreviewTable result = new PreviewTable()
		{
			Columns =
			{
				{"One", null },
				{"Two", null },
				{"Three", null },
			},
		};

		PreviewRow row;

		row = result.CreateRow();
		// Each row is added to the table first and then filled by column index 0 to 2.
		result.Rows.Add(row);
		row[0] = "R0C0";
		row[1] = "R0C1";
		row[2] = "R0C2";

		row = result.CreateRow();
		result.Rows.Add(row);
		row[0] = "R1C0";
		row[1] = "R1C1";
		row[2] = "R1C2";

		row = result.CreateRow();
		result.Rows.Add(row);
		row[0] = "R2C0";
		row[1] = "R2C1";
		row[2] = "R2C2";

		row = result.CreateRow();
		result.Rows.Add(row);
		row[0] = "R3C0";
		row[1] = "R3C1";
		row[2] = "R3C2";			

		// Return result
		return result;
	}
}
