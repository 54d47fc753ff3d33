/*
 * Provides DataTable helpers: removing rows by predicate, setting up a column that numbers new
 * rows locally with negative values, and writing a table as tab-separated text.
 */
using System;
using System.Data;
using System.Text;

namespace WelmeLio.Core.Data.Persistance.Direct.Extensions
{
	public static class DataTableExtensions
	{
		public static void RemoveDeletedRows(this DataTable dtSource)
		{
			// RemoveAt drops rows from the collection, so deleted rows disappear and are no longer
			// sent as deletes by an adapter update.
			RemoveRows(dtSource, delegate(DataRow row) { return row.RowState == DataRowState.Deleted; });
		}
		public static void RemoveRows(this DataTable dtSource, Predicate<DataRow> predDelete)
		{
			int intIndex = 0;

			// The index advances only when nothing was removed, since RemoveAt shifts later rows
			// down; with two matching rows in a row, both are removed at the same index.
			while (intIndex < dtSource.Rows.Count)
			{
				DataRow drItem = dtSource.Rows[intIndex];
				if (predDelete(drItem))
					dtSource.Rows.RemoveAt(intIndex);
				else
					intIndex++;
			}
		}

		/// <summary>
		/// New rows get -1, -2, -3 and so on. The column must exist, since the Columns indexer
		/// returns null for an unknown name.
		/// </summary>
		public static void SetLocalIdentityColumn(this DataTable dtSource, string strName, bool bPrimaryKey)
		{
			DataColumn dcIdentity = dtSource.Columns[strName];
			dcIdentity.AutoIncrement = true;
			dcIdentity.AutoIncrementSeed = -1;
			dcIdentity.AutoIncrementStep = -1;
			if (bPrimaryKey)
				dtSource.PrimaryKey = new DataColumn[] { dcIdentity };
		}

		/// <summary>
		/// Writes one header line of column names, then each row on a new line after "\r\n". Cells
		/// are appended with ToString, so DBNull prints as empty text.
		/// </summary>
		public static string ToStringTabbed(this DataTable dtSource)
		{
			StringBuilder sbBuilder = new StringBuilder();
			int intColumn, intRow;

			for (intColumn = 0; intColumn < dtSource.Columns.Count; intColumn++)
			{
				if (intColumn > 0)
					sbBuilder.Append("\t");
				sbBuilder.Append(dtSource.Columns[intColumn].ColumnName);
			}

			for (intRow = 0; intRow < dtSource.Rows.Count; intRow++)
			{
				sbBuilder.Append("\r\n");
				for (intColumn = 0; intColumn < dtSource.Columns.Count; intColumn++)
				{
					if (intColumn > 0)
						sbBuilder.Append("\t");
					sbBuilder.Append(dtSource.Rows[intRow][intColumn]);
				}
			}

			return sbBuilder.ToString();
		}
	}
}
