/*
 * Resolves script token names to cell values in a RowNavigator's current row by matching them to
 * column names, and lists the column names as the available tokens.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.DynamicTable.Scripting
{
	public class ReportSourceTokenResolver : ITokenResolver
	{
		private readonly RowNavigator _reportSource;

		public ReportSourceTokenResolver(RowNavigator rowNavigator)
		{
			_reportSource = rowNavigator;
		}

		public RowNavigator DataSource
		{
			get { return _reportSource; }
		}

		public object ResolveTokenValue(string strName)
		{
			// Gives null when the navigator is not on a valid row or no column is found. The raw
			// cell value is returned, not the column's typed value.
			if (_reportSource.IsCurrentValid())
			{
				ReportSource.Column colNamed = _reportSource.ReportSource.Columns[strName];
				if (colNamed != null)
				{
					return _reportSource.CurrentRow[colNamed];
				}
			}

			return null;
		}

		public IEnumerable<string> ListTokenNames(System.Predicate<string> predicateFilter)
		{
			// Names are yielded lazily; a null predicate lists every column.
			foreach (ReportSource.Column colTest in _reportSource.ReportSource.Columns)
			{
				if (predicateFilter == null || predicateFilter(colTest.Name))
				{
					yield return colTest.Name;
				}
			}
		}
	}
}
