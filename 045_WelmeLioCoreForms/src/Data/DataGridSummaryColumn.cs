/*
 * A DataGrid column style that paints several properties of each row's bound object as stacked
 * lines, one line per entry in Properties, with an optional label on the left and the value on the
 * right. Paint fetches the row object with GetColumnValueAtRow and each SummaryProperty reads its
 * property by reflection, falling back to the column's NullText. CheckMeasureParts measures the
 * label column and line height on first use and keeps them in fields that Paint and
 * GetPreferredHeight share, while MeasureValue recomputes sizes on every call. The cell is never
 * edited: Edit does nothing, and Abort and Commit only repaint.
 */
using System;
using System.Data;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace WelmeLio.Core.Forms.Data
{
	public class DataGridSummaryColumn : DataGridColumnStyle
	{
		private SummaryPropertyCollection m_spcPoperties;

		private StringFormat m_sfFormat;
		
		/// <summary>
		/// -1 means not measured yet; CheckMeasureParts fills this and m_nNameWidth on its first
		/// call.
		/// </summary>
		private int m_nLineHeight	= -1;

		private int m_nNameWidth	= -1;
		
		public DataGridSummaryColumn()
		{
			m_spcPoperties				= new SummaryPropertyCollection();
			m_sfFormat					= new StringFormat(StringFormat.GenericDefault);
			m_sfFormat.LineAlignment	= StringAlignment.Center;
			// Labels and values are centred vertically inside their line, and trailing spaces
			// count when measuring.
			m_sfFormat.FormatFlags		= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
		}

		public SummaryPropertyCollection Properties
		{
			get
			{
				return m_spcPoperties;
			}
		}

		protected override void ConcedeFocus()
		{
			base.ConcedeFocus();
		}

		protected override void SetDataGrid(DataGrid value)
		{
			base.SetDataGrid(value);
		}

		protected override void Abort(int rowNum)
		{
			Invalidate();
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			Invalidate();
			return true;
		}

		/// <summary>
		/// No editor is shown, so Commit has nothing to store and reports success.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			//Do nothing
		}

		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return MeasureValue(g, value);
		}

		protected override int GetMinimumHeight()
		{
			return FontHeight;
		}

		/// <summary>
		/// With an empty Properties list this is 0, because the count is 0 even though
		/// m_nLineHeight stays -1.
		/// </summary>
		protected override int GetPreferredHeight(Graphics g, object value)
		{
			CheckMeasureParts(g);
			return m_spcPoperties.Count * m_nLineHeight;
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			Paint(g, bounds, source, rowNum, false);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			// Back and fore colours come from the owning table style.
			Paint(g, bounds, source, rowNum, new SolidBrush(DataGridTableStyle.BackColor), new SolidBrush(DataGridTableStyle.ForeColor), alignToRight);
		}

		/// <summary>
		/// Each property takes one band of m_nLineHeight pixels, starting at the top of the cell,
		/// and labels share the width m_nNameWidth so the values line up.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			Rectangle rctText		= new Rectangle(0, 0, 0, 0);
			DataGrid dgh			= DataGridTableStyle.DataGrid;
			object objHolder		= GetColumnValueAtRow (source, rowNum);
							
			// Measurement must run before rctText.Height is set, since it fills m_nLineHeight.
			CheckMeasureParts(g);

			rctText.X				= bounds.X;
			rctText.Y				= bounds.Y;
			rctText.Height			= m_nLineHeight;

			g.FillRectangle(backBrush, bounds);

			foreach(SummaryProperty spSummary in m_spcPoperties)
			{
				// A property with an empty DisplayName gets no label, and its value uses the full
				// cell width.
				if (spSummary.DisplayName.Length > 0)
				{
					rctText.X		= bounds.X;
					rctText.Width	= m_nNameWidth;
					g.DrawString(spSummary.DisplayName, DataGridTableStyle.HeaderFont, foreBrush, rctText, m_sfFormat);

					rctText.X		= bounds.X + m_nNameWidth;
					rctText.Width	= bounds.Width - m_nNameWidth;
				}
				else
				{
					rctText.X		= bounds.X;
					rctText.Width	= bounds.Width;
				}
				// Values use the grid font; labels use the header font.
				g.DrawString(spSummary.GelValueFormated(objHolder, NullText), dgh.Font, foreBrush, rctText, m_sfFormat);
				rctText.Y += m_nLineHeight;
			}
		}

		protected override void SetDataGridInColumn(DataGrid value)
		{
			base.SetDataGridInColumn(value);
		}

		/// <summary>
		/// Runs only while m_nLineHeight is -1, so later changes to Properties or fonts do not
		/// change the cached sizes.
		/// </summary>
		private void CheckMeasureParts(Graphics g)
		{
			if (m_nLineHeight == -1)
			{
				DataGrid dgh		= DataGridTableStyle.DataGrid;
				SizeF szNameSize;
				PointF ptFocus		= new PointF (0f, 0f);
				// Padding is a sixth of the header font height, in integer pixels; for a height of
				// 13 it is 2.
				int nNameFont		= DataGridTableStyle.HeaderFont.Height / 6;
				
				m_nNameWidth		= 0;
				foreach(SummaryProperty spSummary in m_spcPoperties)
				{
					szNameSize			= g.MeasureString(spSummary.DisplayName, DataGridTableStyle.HeaderFont, ptFocus, m_sfFormat);
					szNameSize.Height   += nNameFont;
					szNameSize.Width	+= nNameFont;

					// Only the first property's label sets the line height; the width takes the
					// widest label. For example, widths 40.6 and 55.2 plus 2 padding give
					// m_nNameWidth 57.
					if (m_nLineHeight == -1)
					{
						//set it to a regular size
						m_nLineHeight = (int)szNameSize.Height;
					}

					if (szNameSize.Width > m_nNameWidth)
					{
						m_nNameWidth = (int)szNameSize.Width;
					}
				}
			}
		}

		/// <summary>
		/// Unlike CheckMeasureParts, this also measures the formatted values and uses the tallest
		/// label for the line height.
		/// </summary>
		private Size MeasureValue(Graphics g, object objValue)
		{
			DataGrid dgh		= DataGridTableStyle.DataGrid;
			SizeF szInfo;
			int nLine			= 0;
			int nName			= 0;
			int nValue			= 0;
			PointF ptFocus		= new PointF (0f, 0f);
			int nNameFont		= DataGridTableStyle.HeaderFont.Height / 6;

			foreach(SummaryProperty spSummary in m_spcPoperties)
			{
				szInfo				= g.MeasureString(spSummary.DisplayName, DataGridTableStyle.HeaderFont, ptFocus, m_sfFormat);
				szInfo.Height		+= nNameFont;
				szInfo.Width		+= nNameFont;
				if (szInfo.Height > nLine)
				{
					nLine = (int)szInfo.Height;
				}
				if (szInfo.Width > nName)
				{
					nName = (int)szInfo.Width;
				}

				szInfo				= g.MeasureString(spSummary.GelValueFormated(objValue, NullText), dgh.Font, ptFocus, m_sfFormat);
				szInfo.Height		+= nNameFont;
				szInfo.Width		+= nNameFont;
				if (szInfo.Width > nValue)
				{
					nValue = (int)szInfo.Width;
				}
			}

			// Width is widest label plus widest value; height uses label heights only. Three
			// properties with nLine 17 give a height of 51.
			return new Size(nName + nValue, m_spcPoperties.Count * nLine);
		}

		/// <summary>
		/// Names one public property of the row object and the optional label to draw beside its
		/// value.
		/// </summary>
		public class SummaryProperty
		{
			private string m_strPopertyName;
			private string m_strDisplayName;
			private PropertyInfo m_piDetails;

			public SummaryProperty(string strPopertyName) : this(strPopertyName, string.Empty)
			{
			}

			public SummaryProperty(string strPopertyName, string strDisplayName)
			{
				m_strPopertyName	= strPopertyName;
				m_strDisplayName	= strDisplayName;
			}

			public string Name
			{
				get
				{
					return m_strPopertyName;
				}
				set
				{
					m_strPopertyName = value;
				}
			}

			public string DisplayName
			{
				get
				{
					return m_strDisplayName;
				}
				set
				{
					m_strDisplayName = value;
				}
			}

			/// <summary>
			/// Returns strNullValue when the property is missing or its value is null.
			/// </summary>
			public string GelValueFormated(object objHolder, string strNullValue)
			{
				object objValue	= GetValue(objHolder);
				if (objValue == null)
				{
					return strNullValue;
				}
				else
				{
					return objValue.ToString();
				}
			}

			public object GetValue(object objHolder)
			{
				EnsurePropery(objHolder);
				if (m_piDetails != null)
				{
					return m_piDetails.GetValue(objHolder,null);
				}
				else
				{
					return null;
				}
			}

			/// <summary>
			/// The PropertyInfo is looked up from the first holder's runtime type and reused for
			/// later holders; objHolder must not be null. If no property matches, the lookup is
			/// repeated on every call.
			/// </summary>
			private void EnsurePropery(object objHolder)
			{
				if (m_piDetails == null)
				{
					m_piDetails = objHolder.GetType().GetProperty(m_strPopertyName);
				}
			}
		}

		/// <summary>
		/// A typed list of SummaryProperty backed by an ArrayList, so order is paint order and
		/// duplicates are allowed.
		/// </summary>
		public class SummaryPropertyCollection : IList, ICollection, IEnumerable
		{
			private ArrayList innerArray; 


			public SummaryPropertyCollection() 
			{
				innerArray = new ArrayList();
			}

			// ICollection
			public int Count
			{
				get
				{
					return innerArray.Count;
				}
			}

			public bool IsFixedSize
			{
				get
				{
					return false;
				}
			}

			public bool IsReadOnly 
			{
				get
				{
					return false;
				}
			}

			public bool IsSynchronized
			{
				get
				{
					return false;
				}
			}

			object System.Collections.ICollection.SyncRoot
			{
				get
				{
					// Returns null rather than a lock object, matching IsSynchronized being false.
					return null;
				}
			}

			public SummaryProperty this[int index]
			{
				get
				{
					return(SummaryProperty)innerArray[index];
				}
				set
				{
					innerArray[index] = value;
				}
			}

			public int Add(SummaryProperty value) 
			{
				return innerArray.Add(value);
			}

			public void AddRange(SummaryProperty[] array)
			{
				innerArray.AddRange(array);
			}

			public void Clear() 
			{
				innerArray.Clear();
			}

			public bool Contains(SummaryProperty item) 
			{
				return innerArray.Contains(item);
			}

			/// <summary>
			/// Compares Name exactly, case-sensitive; only the first match matters.
			/// </summary>
			public bool Contains(string name)
			{
				foreach(SummaryProperty spSum in innerArray)
				{
					if (spSum.Name == name)
					{
						return true;
					}
				}
				return false;
			}

			public void CopyTo(SummaryProperty[] array)
			{
				innerArray.CopyTo(array); 
			}

			public void CopyTo(SummaryProperty[] array, int index)
			{
				innerArray.CopyTo(array, index); 
			}

			public IEnumerator GetEnumerator()
			{
				return innerArray.GetEnumerator();
			}

			public int IndexOf(SummaryProperty value)
			{
				return innerArray.IndexOf(value);
			}

			/// <summary>
			/// Returns the position of the first property whose Name matches, or -1.
			/// </summary>
			public int IndexOf(string name)
			{
				int i = 0;
				foreach(SummaryProperty spSum in innerArray)
				{
					if (spSum.Name == name)
					{
						return i;
					}
					i++;
				}
				return -1;
			}

			public void Insert(int index, SummaryProperty value)
			{
				innerArray.Insert(index, value);
			}

			public void Remove(SummaryProperty obj)
			{
				innerArray.Remove(obj);
			}

			/// <summary>
			/// Removes only the first match and does nothing when the name is absent.
			/// </summary>
			public void Remove(string name)
			{
				int i = IndexOf(name);
				if (i >= 0)
				{
					RemoveAt(i);
				}
			}

			public void RemoveAt(int index)
			{
				innerArray.RemoveAt(index);
			}

			public SummaryProperty[] ToArray()
			{
				// Returns a new SummaryProperty array, so changes to it do not affect the list.
				return (SummaryProperty[])innerArray.ToArray(typeof(SummaryProperty));
			}

			/// <summary>
			/// The untyped interface members cast their arguments to SummaryProperty, so other
			/// types throw InvalidCastException.
			/// </summary>
			void ICollection.CopyTo(Array array, int index)
			{
				CopyTo((SummaryProperty[])array, index);
			}

			int System.Collections.IList.Add(object value)
			{
				return Add((SummaryProperty) value);
			}

			bool System.Collections.IList.Contains(object obj)
			{
				return Contains((SummaryProperty) obj);
			}

			object System.Collections.IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					this[index] = (SummaryProperty) value;
				}
			}

			int System.Collections.IList.IndexOf(object obj)
			{
				return IndexOf((SummaryProperty) obj);
			}

			void System.Collections.IList.Insert(int index, object value)
			{
				Insert(index, (SummaryProperty)value);
			}

			void System.Collections.IList.Remove(object value)
			{
				Remove((SummaryProperty) value);
			}
		}
	
	}
}
