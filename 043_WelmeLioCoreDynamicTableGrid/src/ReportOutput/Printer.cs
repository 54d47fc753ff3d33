using System;
using System.Drawing;
using System.Drawing.Printing;
using WelmeLio.Core.Text;
using System.Windows.Forms;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.Core.Text.Serialisation.Scripting.TokenSource;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.Extensions;

namespace WelmeLio.Core.DynamicTable.Grid.ReportOutput
{
	public class Printer : PrintDocument
	{
		// Data source
		private readonly IReportSource _dsSource;
		private readonly IColumnWidthContainer _columnWidths;

		// Current print state
		private PrintAction		_printAction;

		// Page layout information
		private bool			_bDrawPrintArea	= false;
		private RectangleF		_rectPrintArea	= RectangleF.Empty;
		private StringFormat	_sfOutput		= null;

		// Fonts and line spacing
		private string			_strHeaderFontName	= "Arial";
		private string			_strBodyFontName	= "Arial";
		private Font			_fontRow		= null;
		private Font			_fontRowHeader	= null;
		private Font			_fontHeader		= null;
		private Font			_fontMessage	= null;
		private int				_intHeaderHeight = 25;
		private int				_intHeaderMargin = 10;

		// Scaling
		private float			_flScaling		= 1.0f;
		private int				_nCurPage		= 0;


		// Data output configuration
		private int				_nCurRow		= 0;
		private int[]			_anColWidths	= null;

		// Printable items
		private string			_strPageMessage = string.Empty;
		private PrinterHeaderFooter		_headerFooter	= null;

		/// <summary>
		/// The data source whose data will be printed
		/// </summary>
		public Printer(IReportSource dsSource, IColumnWidthContainer columnWidths)
		{
			_dsSource = dsSource;
			_columnWidths = columnWidths;
		}

		/// <summary>
		/// Print page header and footer
		/// </summary>
		public PrinterHeaderFooter HeaderFooter
		{
			get { return _headerFooter; }
			set { _headerFooter = value; }
		}

		/// <summary>
		/// Apply the standard duplex, orientation, colour and margin settings
		/// </summary>
		public void ApplyStandardConfig()
		{
			if (PrinterSettings.CanDuplex)
				PrinterSettings.Duplex	= Duplex.Vertical;

			// Landscape
			DefaultPageSettings.Landscape	= true;
			DefaultPageSettings.Color		= false;
			DefaultPageSettings.Margins.Top		= 100;
			DefaultPageSettings.Margins.Bottom	= 100;
			DefaultPageSettings.Margins.Left	= 100;
			DefaultPageSettings.Margins.Right	= 100;
		}

		/// <summary>
		/// The data source
		/// </summary>
		public IReportSource Source
		{
			get { return _dsSource; }
		}

		/// <summary>
		/// Page number being printed
		/// </summary>
		public int PageNumber
		{
			get { return _nCurPage; }
		}

		public string HeaderFontName
		{
			get { return _strHeaderFontName; }
			set { _strHeaderFontName = value; }
		}

		public string BodyFontName
		{
			get { return _strBodyFontName; }
			set { _strBodyFontName = value; }
		}

		/// <summary>
		/// Message to be printed at the top of each page
		/// </summary>
		public string PageMessage
		{
			get { return _strPageMessage; }
			set { _strPageMessage = value; }
		}



		/**************************************************************************
			
			Functionality Overriders
				
		**************************************************************************/
		protected override void OnBeginPrint(PrintEventArgs ev)
		{
			// Page and row tracking
			_nCurPage = 1;
			_nCurRow = 0;
			_anColWidths = null;
			_flScaling = 1.0f;

			// String formatter for pagecells
			// GenericDefault causes string to be clipped/ended with elipse 
			//		https://stackoverflow.com/questions/64436094/string-displayed-by-graphics-drawstring-appears-truncated-compared-to-graphics-m
			//		and
			//		https://stackoverflow.com/questions/3418719/string-formats-with-system-drawing-stringformat-genericdefault
			_sfOutput = new StringFormat(StringFormat.GenericTypographic);

			// The fonts are created per print job and disposed in OnEndPrint. Anything that reads
			// them outside a job finds null.
			_fontRow		= new Font(_strBodyFontName,		9f);
			_fontRowHeader	= new Font(_strBodyFontName,		9f, FontStyle.Bold);
			_fontHeader		= new Font(_strHeaderFontName,		12f,FontStyle.Bold);
			_fontMessage	= new Font(_strHeaderFontName,		10f,FontStyle.Bold);

			// Print transparency: Print Page vs Print Dialog
			_printAction	= ev.PrintAction;

			// Print Area measurements start below margin border
			OriginAtMargins = false;

			base.OnBeginPrint (ev);
		}

		protected override void OnPrintPage(PrintPageEventArgs ev)
		{
			float flTopUsed = 0.0f;
			float flBottomUsed = 0.0f;

			// See: https://www.reddit.com/r/learnprogramming/comments/unlpc4/how_do_i_stop_the_text_from_moving_around_when/
			ev.Graphics.TextContrast = 0;
			// Keep text from shifting between measuring and drawing
			ev.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;


			// Calculate print area given the aspects of the page we are printing to
			RectangleF rectPrintPageBounds = new RectangleF(
								ev.PageSettings.Landscape ? ev.PageSettings.PrintableArea.Y		: ev.PageSettings.PrintableArea.X, 
								ev.PageSettings.Landscape ? ev.PageSettings.PrintableArea.X		: ev.PageSettings.PrintableArea.Y, 
								ev.PageSettings.Landscape ? ev.PageSettings.PrintableArea.Height: ev.PageSettings.PrintableArea.Width, 
								ev.PageSettings.Landscape ? ev.PageSettings.PrintableArea.Width	: ev.PageSettings.PrintableArea.Height);

			// Deal with margins
			Rectangle rectMarginBounds = ev.MarginBounds;
			// Under PrintToPrinter the graphics origin is the printable area's corner, not the
			// paper's, so the margin rectangle is shifted back by that offset; preview keeps paper
			// coordinates and needs no shift.
			if (_printAction == PrintAction.PrintToPrinter)
			{
				rectMarginBounds.Offset((int)rectPrintPageBounds.Left * -1, (int)rectPrintPageBounds.Top * -1);
			}

			// Debug rectangle printing
			if (_bDrawPrintArea)
			{
				ev.Graphics.DrawRectangle(Pens.Red, Rectangle.Truncate(rectPrintPageBounds));
				ev.Graphics.DrawRectangle(Pens.Purple, rectMarginBounds);
			}

			// Cache whats left for printing with
			_rectPrintArea = rectMarginBounds;

			// Check for scaling
			if (_anColWidths == null)
			{
				// Calc size we want to print with
				float flRequiredWidth = 0;
				_anColWidths = new int[_dsSource.Columns.Count];
				for (int i = 0; i < _dsSource.Columns.Count; i++)
				{
					// A column with no stored width prints at 150, and every column gets 2 extra
					// units for cell borders. For example, widths 100 and null give 102 + 152 =
					// 254 required.
					_anColWidths[i] = (_columnWidths.GetWidth(_dsSource.Columns[i]) ?? 150) + 2;
				}

				// Measure up
				foreach(int nSize in _anColWidths)
					flRequiredWidth += nSize;

				// Check if scaling is required
				if (flRequiredWidth > _rectPrintArea.Width)
				{
					// Note scaling
					_flScaling = _rectPrintArea.Width / flRequiredWidth;
				}
			}

			// Print Header
			flTopUsed += PrintPageHeader(ev);
			
			// Print any printable text
			if (!String.IsNullOrEmpty(_strPageMessage))
				flTopUsed += PrintPageMessage(ev, flTopUsed);
			
			// On initial page print the document info
			if (_nCurPage == 1)
				flTopUsed += PrintDocumentHeader(ev, flTopUsed);

			// Print footer
			flBottomUsed += PrintPageFooter(ev);

			// Apply the measured scaling
			ev.Graphics.ScaleTransform(_flScaling, _flScaling);

			// Print Body
			ev.HasMorePages = PrintPageBody(ev, flTopUsed, flBottomUsed);

			// The page number moves on after drawing, so the header and footer tokens for this
			// page already saw the number being printed, starting at 1.
			_nCurPage++;
			
			base.OnPrintPage (ev);
		}

		protected override void OnEndPrint(PrintEventArgs ev)
		{
			// Page and row tracking
			_nCurPage = 0;
			_nCurRow = 0;
			_anColWidths = null;
			_flScaling = 1.0f;

			// Release all
			_sfOutput.Dispose();
			_sfOutput = null;

			_fontRow.Dispose();
			_fontRow = null;

			_fontRowHeader.Dispose();
			_fontRowHeader = null;

			_fontHeader.Dispose();
			_fontHeader = null;

			_fontMessage.Dispose();
			_fontMessage = null;

			base.OnEndPrint (ev);
		}


		/**************************************************************************
			
			Internal Printing Functions
				
		**************************************************************************/
		/// <summary>
		/// Prints text output headers at top of each page
		/// </summary>
		private float PrintPageHeader(PrintPageEventArgs ev)
		{
			RectangleF rcHeader = new Rectangle();
			StringFormat sfHeader = new StringFormat();

			rcHeader.X		= _rectPrintArea.Left;
			rcHeader.Y		= _rectPrintArea.Top;
			rcHeader.Height	= _intHeaderHeight;
			rcHeader.Width	= _rectPrintArea.Width;

			// Header text is drawn three times into one rectangle at centre, near and far
			// alignment. Long texts can overlap.
			DrawBeveledRect(ev.Graphics, rcHeader, 1, true);

			rcHeader.Inflate(-4, -2);
			sfHeader.Alignment		= StringAlignment.Center;
			sfHeader.LineAlignment	= StringAlignment.Center;
			ev.Graphics.DrawString(GetSectorText(PrinterHeaderFooter.PageSector.TopCenter), _fontHeader, Brushes.Black, rcHeader, sfHeader);

			sfHeader.Alignment		= StringAlignment.Near;
			sfHeader.LineAlignment	= StringAlignment.Center;
			ev.Graphics.DrawString(GetSectorText(PrinterHeaderFooter.PageSector.TopLeft), _fontHeader, Brushes.Black, rcHeader, sfHeader);

			sfHeader.Alignment		= StringAlignment.Far;
			sfHeader.LineAlignment	= StringAlignment.Center;
			ev.Graphics.DrawString(GetSectorText(PrinterHeaderFooter.PageSector.TopRight), _fontHeader, Brushes.Black, rcHeader, sfHeader);

			// Every header-sized band reserves its 25 height plus a 10 gap, so each one takes 35
			// off the body area.
			return (_intHeaderHeight + _intHeaderMargin);
		}

		private float PrintPageMessage(PrintPageEventArgs ev, float flTopUsed)
		{
			RectangleF rcMessage = new Rectangle();
			StringFormat sfMessage = new StringFormat();

			rcMessage.X		= _rectPrintArea.Left;
			rcMessage.Y		= flTopUsed + _rectPrintArea.Top;
			rcMessage.Height = _intHeaderHeight;
			rcMessage.Width	= _rectPrintArea.Width;

			DrawBeveledRect(ev.Graphics, rcMessage, 0, false);

			rcMessage.Inflate(-4, -2);
			sfMessage.Alignment		= StringAlignment.Center;
			sfMessage.LineAlignment = StringAlignment.Center;
			ev.Graphics.DrawString(_strPageMessage, _fontMessage, Brushes.Black, rcMessage, sfMessage);

			return (_intHeaderHeight + _intHeaderMargin);
		}

		/// <summary>
		/// Print the items required with a listing
		/// </summary>
		private float PrintDocumentHeader(PrintPageEventArgs ev, float flTopUsed)
		{
			// Nothing to do...
			return 0;
		}

		/// <summary>
		///	Print the body section
		/// </summary>
		private bool PrintPageBody(PrintPageEventArgs ev, float flTopUsed, float flBottomUsed)
		{
			// Body execution area
			RectangleF rcBody = new Rectangle();
			RectangleF rcCell = new Rectangle();

			// The graphics are already scaled, so page coordinates are divided by the factor to
			// land back on the same physical spot. For example, Left 100 at 0.75 becomes 133.3.
			rcBody.X		= _rectPrintArea.Left / _flScaling;
			rcBody.Y		= (_rectPrintArea.Top + flTopUsed) / _flScaling;
			rcBody.Height	= (_rectPrintArea.Height - (flTopUsed + flBottomUsed)) / _flScaling;
			rcBody.Width		=  _rectPrintArea.Width / _flScaling;

			Column	rcDetails;
			float	flRowHeight = _fontRow.GetHeight(ev.Graphics);

			// Column header
			rcCell.X		= rcBody.Left;
			rcCell.Y		= rcBody.Top;
			rcCell.Height	= flRowHeight + 2;
			_sfOutput.LineAlignment = StringAlignment.Center;

			for (int i = 0; i < _dsSource.Columns.Count; i++)
			{
				rcDetails = _dsSource.Columns[i];

				_sfOutput.Alignment = GetPrintAlignment(rcDetails);

				rcCell.Width = _anColWidths[i];
				DrawBeveledRect(ev.Graphics, rcCell, 1, true);
				
				rcCell.Inflate(-2, 0);
				ev.Graphics.DrawString(rcDetails.Name, _fontRowHeader, Brushes.Black, rcCell, _sfOutput);
				rcCell.Inflate(2, 0);

				rcCell.X += rcCell.Width;
			}

			// Col and row...
			rcCell.Y		+= rcCell.Height;
			rcCell.Height	= flRowHeight;
			_sfOutput.LineAlignment = StringAlignment.Near;

			// Row data
			int nFirstRow = _nCurRow;
			while(_nCurRow < _dsSource.Rows.Count)
			{
				rcCell.X = rcBody.Left;
				rcCell.Height = GetRowHeight(ev.Graphics, _nCurRow);

				// Are we overrunning the bottom margin
				if (rcCell.Y + rcCell.Height > rcBody.Bottom)
				{
					// A row taller than a whole page is clipped to the space left, so it still prints
					if (_nCurRow != nFirstRow)
						break;
					rcCell.Height = rcBody.Bottom - rcCell.Y;
				}

				for (int i = 0; i < _dsSource.Columns.Count; i++)
				{
					rcDetails = _dsSource.Columns[i];

					_sfOutput.Alignment = GetPrintAlignment(rcDetails);

					rcCell.Width = _anColWidths[i];
					ev.Graphics.DrawRectangle(Pens.DarkGray, rcCell.X, rcCell.Y, rcCell.Width, rcCell.Height);
					rcCell.Inflate(-1, 0);
					ev.Graphics.DrawString(_dsSource.GetFormatedValue(_nCurRow, rcDetails), _fontRow, Brushes.Black, rcCell, _sfOutput);
					rcCell.Inflate(1, 0);
					rcCell.X += rcCell.Width;
				}
				rcCell.Y += rcCell.Height;
				_nCurRow++;
			}

			// Check if we printed last row or not
			ev.Graphics.DrawRectangle(Pens.Black, rcBody.X, rcBody.Y, rcBody.Width, rcBody.Height);
			// HasMorePages stays true while rows remain. _nCurRow carries on across OnPrintPage
			// calls, so each page resumes where the last one stopped.
			return (_nCurRow < _dsSource.Rows.Count);
		}

		/// <summary>
		/// Print the items required with a listing
		/// </summary>
		private float PrintDocumentFooter(PrintPageEventArgs ev, float flBottomUsed)
		{
			// Nothing to do...
			return 0;
		}

		private float PrintPageFooter(PrintPageEventArgs ev)
		{
			RectangleF rcFooter = new Rectangle();
			StringFormat sfFooter = new StringFormat();

			rcFooter.X		= _rectPrintArea.Left;
			// The footer sits flush with the bottom of the margin area. Its return value covers
			// the band plus the gap above the body.
			rcFooter.Y		= _rectPrintArea.Bottom - _intHeaderHeight;
			rcFooter.Height	= _intHeaderHeight;
			rcFooter.Width	= _rectPrintArea.Width;

			DrawBeveledRect(ev.Graphics, rcFooter, 1, true);

			rcFooter.Inflate(-4, -2);
			sfFooter.Alignment		= StringAlignment.Center;
			sfFooter.LineAlignment	= StringAlignment.Center;
			ev.Graphics.DrawString(GetSectorText(PrinterHeaderFooter.PageSector.BottomCenter), _fontHeader, Brushes.Black, rcFooter, sfFooter);

			sfFooter.Alignment		= StringAlignment.Near;
			sfFooter.LineAlignment	= StringAlignment.Center;
			ev.Graphics.DrawString(GetSectorText(PrinterHeaderFooter.PageSector.BottomLeft), _fontHeader, Brushes.Black, rcFooter, sfFooter);

			sfFooter.Alignment		= StringAlignment.Far;
			sfFooter.LineAlignment	= StringAlignment.Center;
			ev.Graphics.DrawString(GetSectorText(PrinterHeaderFooter.PageSector.BottomRight), _fontHeader, Brushes.Black, rcFooter, sfFooter);

			return (_intHeaderHeight + _intHeaderMargin);
		}

		/// <summary>
		/// Calculate the max height of a given row by examining multi-line drawstringheight
		/// </summary>
		private float GetRowHeight(Graphics grDraw, int nRow)
		{
			// Return value
			int rflRowHeight = 0;

			// Find the max height of a row
			for (int i = 0; i < _dsSource.Columns.Count; i++)
			{
				Column rcColDetails = _dsSource.Columns[i];

				_sfOutput.Alignment = GetPrintAlignment(rcColDetails);

				// The text is measured against the unscaled column width, matching the width the
				// cell is later drawn at inside the scaled transform.
				int nRequiredWidth = (int)grDraw.MeasureString(_dsSource.GetFormatedValue(nRow, rcColDetails), _fontRow, _anColWidths[i], _sfOutput).Height;
				// A quarter of the font height is added as vertical padding for each row. The
				// result is truncated to int, and the tallest cell sets the row height.
				nRequiredWidth += (_fontRow.Height / 4);

				if (nRequiredWidth > 0 && nRequiredWidth > rflRowHeight)
					rflRowHeight = nRequiredWidth;
			}

			return rflRowHeight;
		}

		/// <summary>
		/// Draw a filled rectangle with a bevelled edge
		/// </summary>
		private void DrawBeveledRect(Graphics grDraw, RectangleF rcBeveled, int nBevel, bool bOutline)
		{
			// Bevel shadow
			PointF[] apt = new PointF[6]	{	new Point(), new Point(), new Point(),
												new Point(), new Point(), new Point() };
			RectangleF rcFill = new Rectangle();

			apt[0].X = rcBeveled.Left;
			apt[0].Y = rcBeveled.Bottom;

			apt[1].X = rcBeveled.Left;
			apt[1].Y = rcBeveled.Top;

			apt[2].X = rcBeveled.Right;
			apt[2].Y = rcBeveled.Top;

			apt[3].X = rcBeveled.Right  - nBevel;
			apt[3].Y = rcBeveled.Top    + nBevel;

			apt[4].X = rcBeveled.Left   + nBevel;
			apt[4].Y = rcBeveled.Top    + nBevel;

			apt[5].X = rcBeveled.Left   + nBevel;
			apt[5].Y = rcBeveled.Bottom - nBevel;

			grDraw.FillPolygon(new SolidBrush(Color.FromArgb(255, 255, 255)), apt);

			// Bevel highlight
			apt[0].X = rcBeveled.Right;
			apt[0].Y = rcBeveled.Top;

			apt[1].X = rcBeveled.Right;
			apt[1].Y = rcBeveled.Bottom;

			apt[2].X = rcBeveled.Left;
			apt[2].Y = rcBeveled.Bottom;

			apt[3].X = rcBeveled.Left   + nBevel;
			apt[3].Y = rcBeveled.Bottom - nBevel;

			apt[4].X = rcBeveled.Right  - nBevel;
			apt[4].Y = rcBeveled.Bottom - nBevel;

			apt[5].X = rcBeveled.Right  - nBevel;
			apt[5].Y = rcBeveled.Top    + nBevel;

			grDraw.FillPolygon(new SolidBrush(Color.FromArgb(128, 128, 128)), apt);

			// Fill center
			rcFill.X		= rcBeveled.Left + nBevel;
			rcFill.Y		= rcBeveled.Top	 + nBevel;
			rcFill.Width	= rcBeveled.Width	- (2 * nBevel);
			rcFill.Height	= rcBeveled.Height	- (2 * nBevel);

			grDraw.FillRectangle(new SolidBrush(Color.FromArgb(192, 192, 192)), rcFill);

			// Black outline?
			if (bOutline)
			{
				grDraw.DrawRectangle(Pens.Black, rcBeveled.X, rcBeveled.Y, rcBeveled.Width, rcBeveled.Height);
			}
		}

		/// <summary>
		/// Retrieve cell text
		/// </summary>
		private string GetSectorText(PrinterHeaderFooter.PageSector psSource)
		{
			// Return value
			string strReplaced = string.Empty;

			// Apply a mask
			if (_headerFooter != null)
				strReplaced = _headerFooter.GetSectorText(psSource);
			
			// Return the replaced text
			return strReplaced;
		}

		/// <summary>
		/// Given a column this function maps the alignment to something that can be printed
		/// </summary>
		private StringAlignment GetPrintAlignment(Column rcDetails)
		{
			// Work out text alignment
			switch (rcDetails.Alignment)
			{
				case Column.HAlignment.Center:
					return StringAlignment.Center;

				case Column.HAlignment.Right:
					return StringAlignment.Far;
			}

			// Apply the alignment as given
			return StringAlignment.Near;
		}
	}








	public class PrinterHeaderFooter
	{
		public enum PageSector
		{
			TopLeft,	TopCenter,		TopRight,
			BottomLeft, BottomCenter,	BottomRight,
		};


		/// <summary>
		/// Print page header and footer
		/// </summary>
		public PrinterHeaderFooter(Printer printerSource)
		{
			_tokenResolver = new TokenResolverBatch();
			_tpTokens = new TokenProcessor(_tokenResolver);

			_tokenResolver.Add(new SystemTokens());
			_tokenResolver.Add(new DateTimeTokens());
			_tokenResolver.Add(new PrinterTokens(printerSource));
		}

		/// <summary>
		/// Search and replace batch
		/// </summary>
		public TokenResolverBatch Resolver
		{
			get { return _tokenResolver; }
		}

		/// <summary>
		/// Merge field
		/// </summary>
		public string this[PageSector psSource]
		{
			get
			{
				// A sector with no text set reads as empty rather than throwing.
				if (_slstTokens.TryGetValue(psSource, out string strSource))
					return strSource;
				else
					return string.Empty;
			}
			set
			{
				_slstTokens[psSource] = value;
			}
		}

		/// <summary>
		/// Apply default configuration
		/// </summary>
		public void ApplyStandardConfig()
		{
			// Clear first, so sectors set earlier and not listed here end up blank. TopCenter and
			// TopRight are left unset.
			_slstTokens.Clear();

			// Page header
			_slstTokens[PageSector.TopLeft]			= "<%DocumentName%>";
			_slstTokens[PageSector.BottomLeft]		= "<%ShortDate%> <%ShortTime%>";
			_slstTokens[PageSector.BottomCenter]	= "Page - <%PageNumber%>";
			_slstTokens[PageSector.BottomRight]		= "<%UserName%>";
		}

		/// <summary>
		/// Translate text
		/// </summary>
		public string GetSectorText(PageSector psSource)
		{
			// Return value
			string strReplaced = string.Empty;

			// Apply any tokens
			if (_slstTokens.TryGetValue(psSource, out string strToResolve))
				strReplaced = _tpTokens.ResolveStringTokens(strToResolve, string.Empty);

			// Return the replaced text
			return strReplaced;
		}

		// Header and Footer Area
		private readonly TokenResolverBatch _tokenResolver = null;
		private readonly TokenProcessor _tpTokens = null;
		private readonly System.Collections.Generic.SortedList<PageSector, string> _slstTokens = new System.Collections.Generic.SortedList<PageSector, string>();
	}








	public class PrinterTokens
	{
		private readonly Printer _printerSource = null;
		public PrinterTokens(Printer printerSource)
		{
			_printerSource = printerSource;
		}

		/// <summary>
		/// DocumentName and PageNumber are read through the live Printer, so they always give the
		/// current page and source.
		/// </summary>
		public string DocumentName
		{
			get { return _printerSource.Source.Name; }
		}

		public int PageNumber
		{
			get { return _printerSource.PageNumber; }
		}
	}
}
