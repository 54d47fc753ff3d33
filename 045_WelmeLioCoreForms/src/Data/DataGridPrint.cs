/*
 * Prints the DataTable behind a DataGrid as a paged table. OnBeginPrint resets the page and row
 * counters and makes fonts from the grid's font name; the first OnPrintPage measures column widths
 * once and, if they exceed the margin width, derives a scale factor. Each page draws a header
 * banner and a numbered footer at full size, then the scaled body from the row where the previous
 * page stopped, and asks for another page while rows remain. OnEndPrint clears the state for the
 * next job.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace WelmeLio.Core.Forms.Data
{
	public class DataGridPrint : PrintDocument
	{
		private DataGrid	m_dgSource;
		private DataTable	m_dtTable;

		private Font		m_fontRow;
		private Font		m_fontRowHeader;
		private Font		m_fontHeader;

		private int			m_nCurPage;
		/// <summary>
		/// Index of the next row to print; it carries over from one page to the next.
		/// </summary>
		private int			m_nCurRow;

		/// <summary>
		/// Null until the first page of a job measures them; indexed by DataColumn.Ordinal.
		/// </summary>
		private int[]		m_anColWidths;
		private float		m_flScaling;

		public DataGridPrint( DataGrid dgSource ) : base() { m_dgSource = dgSource; }

		protected override void OnBeginPrint( PrintEventArgs ev )
		{
			m_nCurPage = 1;
			m_nCurRow = 0;
			m_anColWidths = null;
			m_flScaling = 1.0f;

			// The grid must be bound directly to a DataTable; any other DataSource makes this cast
			// throw.
			m_dtTable = (DataTable) m_dgSource.DataSource;

			m_fontRow = new Font( m_dgSource.Font.Name, 10 );
			m_fontRowHeader = new Font( m_dgSource.Font.Name, 10, FontStyle.Bold );
			m_fontHeader = new Font( m_dgSource.Font.Name, 12, FontStyle.Bold );
		}

		protected override void OnPrintPage( PrintPageEventArgs ev )
		{
			float flTopUsed = 0;
			float flBottomUsed = 0;

			if (m_anColWidths == null)
			{
				float flTotalWidth = 0;
				m_anColWidths = MeasureColumnWidths( ev.Graphics, m_dtTable );
				foreach (int n in m_anColWidths) flTotalWidth += n;
				// E.g. columns totalling 1000 units with a margin width of 650 give a scale of
				// 0.65; tables that fit keep 1.
				if (flTotalWidth > ev.MarginBounds.Width) m_flScaling = ev.MarginBounds.Width / flTotalWidth;
			}

			flTopUsed		+= PrintPageHeader( ev );
			if (m_nCurPage == 1) flTopUsed		+= PrintDocumentHeader( ev, flTopUsed );
			flBottomUsed	+= PrintPageFooter( ev );

			// Header and footer are drawn before this transform, so only the body is scaled.
			ev.Graphics.ScaleTransform( m_flScaling, m_flScaling );
			ev.HasMorePages = PrintPageBody( ev, flTopUsed, flBottomUsed );

			// Incremented after drawing, so the first page's footer shows 1.
			m_nCurPage++;
		}

		protected override void OnEndPrint( PrintEventArgs ev )
		{
			// Clean up stuff here
			// Clear everything
			m_nCurPage = 0;
			m_nCurRow = 0;
			m_anColWidths = null;
			m_flScaling = 1.0f;
			m_dtTable = null;

			m_fontRow = null;
			m_fontRowHeader = null;
			m_fontHeader = null;
		}

		private float PrintPageHeader( PrintPageEventArgs ev )
		{
			// The banner is 40 units tall and reaches 10 past each side margin; the extra 10 in
			// the returned height leaves a gap before the body.
			float flHeight = 40;

			RectangleF rcBeveled = new Rectangle();
			StringFormat sfCentered = new StringFormat();

			rcBeveled.X = ev.MarginBounds.Left - 10;
			rcBeveled.Y = ev.MarginBounds.Top;
			rcBeveled.Height = flHeight;
			rcBeveled.Width = ev.MarginBounds.Width + 20;

			DrawBeveledRect( ev.Graphics, rcBeveled, 4, true );

			sfCentered.Alignment = StringAlignment.Center;
			sfCentered.LineAlignment = StringAlignment.Center;

			ev.Graphics.DrawString( @"Contoso Partners User List", m_fontHeader, Brushes.Black, rcBeveled, sfCentered );

			return flHeight + 10;
		}

		private float PrintDocumentHeader( PrintPageEventArgs ev, float flTopUsed )
		{
			// Returns zero, so page 1's body starts directly below the page header.
			float flHeight = 0;

			return flHeight;
		}

		private bool PrintPageBody( PrintPageEventArgs ev, float flTopUsed, float flBottomUsed )
		{
			RectangleF	rcLocation = new Rectangle();
			RectangleF	rcCell = new Rectangle();

			// Margin coordinates are divided by the scale because the transform multiplies them
			// back: a left margin of 100 at scale 0.5 becomes 200, which prints at 100.
			rcLocation.X = ev.MarginBounds.Left / m_flScaling;
			rcLocation.Y = ( ev.MarginBounds.Top + flTopUsed ) / m_flScaling;
			rcLocation.Height = ( ev.MarginBounds.Height - ( flTopUsed + flBottomUsed ) ) / m_flScaling;
			rcLocation.Width = ev.MarginBounds.Width / m_flScaling;

			int nMaxRowsPossible;
			float flRowHeight = m_fontRow.GetHeight( ev.Graphics );

			rcCell.X = rcLocation.Left;
			rcCell.Y = rcLocation.Top;
			rcCell.Height = flRowHeight;

			foreach (DataColumn dcColumn in m_dtTable.Columns)
			{
				rcCell.Width = m_anColWidths[ dcColumn.Ordinal ];
				DrawBeveledRect( ev.Graphics, rcCell, 2, true );

				// The column header row is repeated at the top of every page.
				ev.Graphics.DrawString( dcColumn.ColumnName, m_fontRowHeader, Brushes.Black, rcCell );
				rcCell.X += m_anColWidths[ dcColumn.Ordinal ];
			}

			rcCell.Y += flRowHeight;
			nMaxRowsPossible = 0;

			// A row is drawn only if it ends strictly above the body's bottom: with a body 800
			// tall and rows 16 tall, the header takes the first 16 and rows start at 16, 32 … 768,
			// so 48 rows fit.
			while ((rcCell.Y + flRowHeight) < rcLocation.Bottom && m_nCurRow < m_dtTable.Rows.Count)
			{
				// Start at the left
				rcCell.X = rcLocation.Left;

				// Do the columns
				foreach (DataColumn dcColumn in m_dtTable.Columns)
				{
					rcCell.Width = m_anColWidths[ dcColumn.Ordinal ];

					ev.Graphics.DrawRectangle( Pens.DarkGray, rcCell.X, rcCell.Y, rcCell.Width, rcCell.Height);

					ev.Graphics.DrawString( m_dtTable.Rows[ m_nCurRow ][ dcColumn ].ToString(), m_fontRow, Brushes.Black, rcCell );
					rcCell.X += m_anColWidths[ dcColumn.Ordinal ];
				}

				rcCell.Y += flRowHeight;
				m_nCurRow++;
				nMaxRowsPossible++;
			}

			ev.Graphics.DrawRectangle( Pens.Black, rcLocation.X, rcLocation.Y, rcLocation.Width, rcLocation.Height );

			// True while rows remain; OnPrintPage passes this on as HasMorePages.
			return m_nCurRow < m_dtTable.Rows.Count;
		}

		private float PrintDocumentFooter( PrintPageEventArgs ev, float flBottomUsed )
		{
			float flHeight = 0;

			return flHeight;
		}

		private float PrintPageFooter( PrintPageEventArgs ev )
		{
			float flHeight = 40;

			RectangleF rcBeveled = new Rectangle();
			string strText;
			StringFormat sfCentered = new StringFormat();

			rcBeveled.X		= ev.MarginBounds.Left - 10;
			// Placed so its bottom sits on the bottom margin; the returned 50 keeps the body clear
			// of it.
			rcBeveled.Y		= ev.MarginBounds.Bottom - flHeight;
			rcBeveled.Height	= flHeight;
			rcBeveled.Width	= ev.MarginBounds.Width + 20;

			DrawBeveledRect( ev.Graphics, rcBeveled, 4, true );

			strText = string.Format( "Page - {0}", m_nCurPage );

			sfCentered.Alignment = StringAlignment.Center;
			sfCentered.LineAlignment = StringAlignment.Center;

			ev.Graphics.DrawString( strText, m_fontHeader, Brushes.Black, rcBeveled, sfCentered );

			return flHeight + 10;
		}

		private int[] MeasureColumnWidths( Graphics grColumns, DataTable dtTable )
		{
			int[] anWidth = new int[ dtTable.Columns.Count ];
			Array.Clear( anWidth, 0, anWidth.Length );

			int nWidth;
			foreach (DataRow dr in dtTable.Rows)
			{
				foreach (DataColumn dc in dtTable.Columns)
				{
					// Each column takes the width of its widest cell text in the row font,
					// truncated to whole units.
					SizeF sizeW = grColumns.MeasureString( dr[dc].ToString(), m_fontRow );
					nWidth = (int) sizeW.Width;
					if (nWidth > 0 && nWidth > anWidth[dc.Ordinal])	anWidth[ dc.Ordinal ] = nWidth;
				}
			}

			foreach (DataColumn dc in dtTable.Columns)
			{
				nWidth = (int)grColumns.MeasureString( dc.ColumnName, m_fontRowHeader ).Width;
				// Header text only widens a column that already has a nonzero content width, so a
				// column whose cells all measure 0, or any column of an empty table, stays 0 wide.
				if (anWidth[dc.Ordinal] > 0 && nWidth > anWidth[ dc.Ordinal ])	anWidth[ dc.Ordinal ] = nWidth;
			}

			return anWidth;
		}

		/// <summary>
		/// Draws a raised panel: a light polygon along the top and left edges, a dark one along the
		/// bottom and right, each nBevel deep, then a mid-gray face inset by nBevel on every side,
		/// e.g. 100×40 with nBevel 4 gives a 92×32 face.
		/// </summary>
		public void DrawBeveledRect( Graphics grDraw, RectangleF rcBeveled, int nBevel, bool bOutline )
		{
			PointF[]	apt = new PointF[ 6 ];
			RectangleF	rcFill = new Rectangle();

			apt[ 0 ].X = rcBeveled.Left;
			apt[ 0 ].Y = rcBeveled.Bottom;
			apt[ 1 ].X = rcBeveled.Left;
			apt[ 1 ].Y = rcBeveled.Top;
			apt[ 2 ].X = rcBeveled.Right;
			apt[ 2 ].Y = rcBeveled.Top;
			apt[ 3 ].X = rcBeveled.Right - nBevel;
			apt[ 3 ].Y = rcBeveled.Top + nBevel;
			apt[ 4 ].X = rcBeveled.Left + nBevel;
			apt[ 4 ].Y = rcBeveled.Top + nBevel;
			apt[ 5 ].X = rcBeveled.Left + nBevel;
			apt[ 5 ].Y = rcBeveled.Bottom - nBevel;
			grDraw.FillPolygon( new SolidBrush( Color.FromArgb( 192, 192, 192 )), apt );

			apt[ 0 ].X = rcBeveled.Right;
			apt[ 0 ].Y = rcBeveled.Top;
			apt[ 1 ].X = rcBeveled.Right;
			apt[ 1 ].Y = rcBeveled.Bottom;
			apt[ 2 ].X = rcBeveled.Left;
			apt[ 2 ].Y = rcBeveled.Bottom;
			apt[ 3 ].X = rcBeveled.Left + nBevel;
			apt[ 3 ].Y = rcBeveled.Bottom - nBevel;
			apt[ 4 ].X = rcBeveled.Right - nBevel;
			apt[ 4 ].Y = rcBeveled.Bottom - nBevel;
			apt[ 5 ].X = rcBeveled.Right - nBevel;
			apt[ 5 ].Y = rcBeveled.Top + nBevel;
			grDraw.FillPolygon( new SolidBrush( Color.FromArgb( 64, 64, 64 )), apt );

			rcFill.X = rcBeveled.Left + nBevel;
			rcFill.Y = rcBeveled.Top + nBevel;
			rcFill.Width = rcBeveled.Width - (2 * nBevel);
			rcFill.Height = rcBeveled.Height - (2 * nBevel);
			grDraw.FillRectangle( new SolidBrush( Color.FromArgb( 128, 128, 128 ) ), rcFill );

			if (bOutline)
			{
				// The outline is drawn last so it sits over the bevel edges.
				grDraw.DrawRectangle( Pens.Black, rcBeveled.X, rcBeveled.Y, rcBeveled.Width, rcBeveled.Height );
			}
		}
	}
}
