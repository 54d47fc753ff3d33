/*
 * Keeps an ordered list of TemplateColumn rules, owns each column's Parent link, Ordinal and
 * measurement units, and raises ColumnChange events. Each add, insert, remove and move renumbers
 * the ordinals from the affected index and counts the change in ChangeCount. The two ApplyTo
 * overloads match column names against each template mask in list order and then reposition, copy
 * settings onto, or resize the matching columns or views. They return whether the target's own
 * ChangeCount moved. LoadTemplate and SaveTemplate read and write a "columns" element holding its
 * units and one "column" child per template. FromView and FromColumns build a template from a live
 * layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using WelmeLio.Core.Measurement.Distance;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.Measurement.Distance.Units.Machine;
using WelmeLio.Core.Measurement.Distance.Interface;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.ReportSource.Template
{
	/// <summary>
	/// Summary description for TemplateColumnCollection.
	/// </summary>
	public class TemplateColumnCollection
		: IEnumerable<TemplateColumn>
	{
		private readonly List<TemplateColumn>						_lstColumns = new List<TemplateColumn>();
		private IDistanceUnit										_distanceUnit = new Pixel();
		/// <summary>
		/// Incremented by every OnColumnChange call, whether or not anyone is subscribed.
		/// </summary>
		private int													_intChangeCount;
		private event TemplateColumnChangeEventHandler				_evtColumnChange;

		public TemplateColumnCollection()
		{ }

		public int Count
		{
			get { return this._lstColumns.Count; }
		}

		public TemplateColumn this[Int32 index]
		{
			get { return this._lstColumns[index]; }
		}

		public IDistanceUnit MeasureUnits
		{
			get { return this._distanceUnit; }
			set
			{
				// A null unit is ignored. Each column converts its widths before the new unit is
				// stored, so stored widths and MeasureUnits stay in step.
				if (!Object.Equals(this._distanceUnit, value) && value != null)
				{
					foreach (TemplateColumn tcCurrent in this._lstColumns)
						tcCurrent.ChangeUnits(value);
					this._distanceUnit = value;
				}
			}
		}

		internal int ChangeCount
		{
			get { return this._intChangeCount; }
			set { this._intChangeCount = value; }
		}

		public TemplateColumn AddFromXML(XmlTextReader xmlRead)
		{
			// The column is parented during parsing so that width attributes are read in this
			// collection's units.
			TemplateColumn tcReturn = TemplateColumn.FromXML(this, xmlRead);
			this._Add(tcReturn);
			return tcReturn;
		}

		internal bool Add(TemplateColumn column)
		{
			// Contains uses Equals, so a column is rejected if any existing column has the same
			// mask, compared ordinally.
			if (!this._lstColumns.Contains(column))
			{
				this._Add(column);
				return true;
			}
			else
			{
				return false;
			}
		}

		public TemplateColumn Add(String strName)
		{
			TemplateColumn tcReturn = new TemplateColumn(strName, Column.StorageType.Text);
			this._Add(tcReturn);
			return tcReturn;
		}

		public TemplateColumn Insert(int index, String strName, TemplateColumn colCopy)
		{
			// The copy takes every setting of colCopy except the name; index follows List.Insert
			// rules, from 0 to Count.
			TemplateColumn tcReturn = new TemplateColumn(strName, colCopy);
			this._Insert(index, tcReturn);
			return tcReturn;
		}

		public void Remove(TemplateColumn value)
		{
			// Found through Equals, so the first column with the same mask is the one removed,
			// even if it is a different instance.
			Int32 nIndex = this._lstColumns.IndexOf(value);
			if (nIndex != -1)
			{
				TemplateColumn cvRe = this._lstColumns[nIndex];
				// Removing is raised while the column is still in the list, and Removed after it
				// is gone; both carry the old index.
				this.OnColumnChange(ColumnChangeType.Removing, nIndex);
				this._lstColumns.RemoveAt(nIndex);
				// Detaching stops later edits of the removed column from raising events on this
				// collection.
				cvRe.Parent = null;
				this._UpdateOrdinals(nIndex);
				this.OnColumnChange(ColumnChangeType.Removed, nIndex);
			}
		}

		public void RemoveAt(Int32 index)
		{
			TemplateColumn cvRe = this._lstColumns[index];
			this.OnColumnChange(ColumnChangeType.Removing, index);
			this._lstColumns.RemoveAt(index);
			cvRe.Parent = null;
			this._UpdateOrdinals(index);
			this.OnColumnChange(ColumnChangeType.Removed, index);
		}

		public void Clear()
		{
			if (this._lstColumns.Count > 0)
			{
				foreach (TemplateColumn tcRemove in this._lstColumns)
					tcRemove.Parent = null;
				this._lstColumns.Clear();
				// One Reset event with index -1 replaces a per-column event.
				this.OnColumnChange(ColumnChangeType.Reset, -1);
			}
		}

		public Int32 IndexOf(TemplateColumn value)
		{
			return this._lstColumns.IndexOf(value);
		}

		public Int32 IndexOf(String strName)
		{
			for (Int32 nIndex = 0; nIndex < this._lstColumns.Count; nIndex++)
			{
				// A case-insensitive, exact comparison of the masks; no wildcard matching happens
				// here.
				if (String.Compare(this._lstColumns[nIndex].NameMask, strName, StringComparison.OrdinalIgnoreCase) == 0)
					return nIndex;
			}
			return -1;
		}

		public Boolean Contains(String strName)
		{
			return this.IndexOf(strName) != -1;
		}

		public Boolean Contains(TemplateColumn value)
		{
			return this._lstColumns.Contains(value);
		}

		public bool ApplyTo(ColumnCollection columnsSource, bool bRePosition)
		{
			// We don't want to call Table.AddColumn which the invididually colmn.Collection could
			// actually be bound to.
			Table tBind = columnsSource.Table as Table;
			ColumnCollection ccRemove = null;
			int intChangeCount = columnsSource.ChangeCount;
			HashSet<Column> hmtAssoc = new HashSet<Column>();

			// We don't want to bind to the template for now, though we do want
			// to recreate the conditions that a column will exist.
			if (tBind != null)
			{
				// When the source belongs to a Table, the edits go to a separate ColumnCollection
				// built from the source and are passed to tBind.ApplyColumnChanges at the end.
				// Otherwise the source is edited directly.
				ccRemove = new ColumnCollection(null, columnsSource);
			}
			else
			{
				ccRemove = columnsSource;
			}

			List<Column> lstColumns = new List<Column>();
			// A snapshot list, so MoveItemTo can reorder the collection without disturbing this
			// enumeration.
			lstColumns.AddRange(ccRemove);

			for (Int32 nTemplate = 0; nTemplate < this._lstColumns.Count; nTemplate++)
			{
				TemplateColumn tcSearch = this._lstColumns[nTemplate];

				foreach (Column col in lstColumns)
				{
					if (col.Name.IsWildcardMatch(tcSearch.NameMask, true))
					{
						// The re-position if required.
						if (bRePosition)
						{
							switch (tcSearch.Placement)
							{
								case TemplateColumn.MergePosition.TemplatePosition: { col.MoveItemTo(nTemplate); break; }
								case TemplateColumn.MergePosition.Left: { col.MoveItemTo(0); break; }
								// Uses the source collection's count, not the template count, to
								// find the last position.
								case TemplateColumn.MergePosition.Right: { col.MoveItemTo(columnsSource.Count - 1); break; }
								default: break;
							}
						}

						// Keep a record of which templates we've used.
						if (!hmtAssoc.Contains(col))
						{
							// Create a new column from the template as we want to replace the column.
							col.SetFromCopy(tcSearch, true);
							hmtAssoc.Add(col);
						}
						else
						{
							col.UpdateFromCopy(tcSearch, false);
						}
					}
				}
			}

			if (tBind != null)
				tBind.ApplyColumnChanges(ccRemove);

			return (intChangeCount != columnsSource.ChangeCount);
		}

		/// <summary>
		/// Determines whether the list of columns is different to this template.
		/// </summary>
		/// <param name="viewSource"></param>
		/// <returns></returns>
		public bool IsDifferentTo(ColumnViewCollection viewSource)
		{
			if (this._lstColumns.Count != viewSource.Count)
				return true;

			foreach(TemplateColumn tcSource in this._lstColumns)
			{
				// Relies on each template's Ordinal being a valid index into the view, which the
				// count check above keeps in range.
				ColumnView cvCurrent = viewSource[tcSource.Ordinal];
				// The view width is wrapped as a pixel length so it can be compared with the
				// template's stored ILength.
				ILength lenMatch = new Length<Pixel>(cvCurrent.Width);

				// Check for a change.
				if (tcSource.NameMask != cvCurrent.Column.Name ||
					!object.Equals(tcSource.ColumnWidth, lenMatch) ||
					tcSource.Visible != cvCurrent.Visible)
				{
					return true;
				}
			}
			return false;
		}

		public bool ApplyTo(ColumnViewCollection viewSource)
		{
			// We don't want to call UndoableChanged
			List<ColumnView> lstColView = new List<ColumnView>();
			int nWidth;
			int intChangeCount = viewSource.ChangeCount;

			// Need to sync the columnview to any validate hidden (outside of the window)
			// widths.
			viewSource.SyncAll(true);

			lstColView.AddRange(viewSource);
			for (Int32 nTemplate = 0; nTemplate < this._lstColumns.Count; nTemplate++)
			{
				TemplateColumn tcSearch = this._lstColumns[nTemplate];

				foreach (ColumnView cvCurrent in lstColView)
				{
					if (cvCurrent.Column.Name.IsWildcardMatch(tcSearch.NameMask, true))
					{
						// Saved before the move so a template without its own width restores the
						// view's earlier width afterwards.
						nWidth = cvCurrent.Width;

						// Position first so that width can be retained.
						switch (tcSearch.Placement)
						{
							case TemplateColumn.MergePosition.TemplatePosition: { cvCurrent.MoveItemTo(nTemplate); break; }
							case TemplateColumn.MergePosition.Left: { cvCurrent.MoveItemTo(0); break; }
							case TemplateColumn.MergePosition.Right: { cvCurrent.MoveItemTo(viewSource.Count - 1); break; }
							case TemplateColumn.MergePosition.DontMove: { break; }
						}

						// Do other based on the visibility.
						cvCurrent.Visible = tcSearch.Visible;
						if (tcSearch.ColumnWidth != null)
							cvCurrent.Width = tcSearch.ColumnWidthInPixels();
						else
							cvCurrent.Width = nWidth;
					}
				}
			}
			return (intChangeCount != viewSource.ChangeCount);
		}

		public ColumnCollection ToColumns(ref Int32 intRejected)
		{
			ColumnCollection ccReturn = new ColumnCollection();
			// Units are copied so widths taken from the templates keep their meaning in the new
			// collection.
			ccReturn.MeasureUnits = this.MeasureUnits;
			foreach (TemplateColumn tcCurrent in this._lstColumns)
			{
				// Masks containing "*" cannot name a real column, so they are counted in the
				// caller's intRejected, which is only ever incremented. For example, masks A, B*
				// and C add 1 and produce two columns.
				if (tcCurrent.NameMask.Contains("*"))
				{
					intRejected++;
					continue;
				}

				Column colCurrent = ccReturn.AddNextName(tcCurrent.NameMask);
				colCurrent.SetFromCopy(tcCurrent, true);
				ccReturn.Add(colCurrent);
			}
			return ccReturn;
		}

		#region Implements IEnumerable

		public IEnumerator GetEnumerator()
		{
			return this._lstColumns.GetEnumerator();
		}

		IEnumerator<TemplateColumn> IEnumerable<TemplateColumn>.GetEnumerator()
		{
			return this._lstColumns.GetEnumerator();
		}

		#endregion

		#region Template handling

		public static TemplateColumnCollection LoadTemplate(String strFileName)
		{
			TemplateColumnCollection tccLoading = new TemplateColumnCollection();
			XmlTextReader xmlRead = null;
			Boolean bContinue = true;
			try
			{
				xmlRead = new XmlTextReader(new StreamReader(strFileName));
				// With a null resolver, external resources named in the file are not resolved.
				xmlRead.XmlResolver = null;
				while (xmlRead.Read())
				{
					switch (xmlRead.NodeType)
					{
						case XmlNodeType.Element:
							switch (xmlRead.Name)
							{
								// Element names are matched case-sensitively. The units on
								// "columns" are set before the "column" children are parsed, so
								// their widths are read in those units.
								case "columns":		tccLoading.MeasureUnits = LengthHelper.CreateUnit(xmlRead.GetAttribute("units")); break;
								case "column":		tccLoading.AddFromXML(xmlRead); break;
								default:			break;
							}
							break;

						case XmlNodeType.EndElement:
							// Reading stops at the end of the first "columns" element; anything
							// after it in the file is ignored.
							if (xmlRead.Name == "columns")
								bContinue = false;
							break;
					}

					// Should we continue?
					if (!bContinue)
						break;
				}
			}
			finally
			{
				if (xmlRead != null)
				{
					xmlRead.Close();
					xmlRead = null;
				}
			}
			return tccLoading;
		}

		public static void SaveTemplate(String strFileName, TemplateColumnCollection ccSave)
		{
			XmlTextWriter xmlWrite = null;
			try
			{
				// The file is overwritten and written as UTF-8.
				xmlWrite = new XmlTextWriter(new StreamWriter(strFileName, false, Encoding.UTF8));
				xmlWrite.Formatting = Formatting.Indented;

				xmlWrite.WriteStartElement("columns");
				xmlWrite.WriteAttributeString("units", ccSave.MeasureUnits.Symbol);
				for (Int32 nIndex = 0; nIndex < ccSave.Count; nIndex++)
					TemplateColumn.ToXML(ccSave[nIndex], xmlWrite);
				xmlWrite.WriteEndElement();
			}
			finally
			{
				if (xmlWrite != null)
				{
					xmlWrite.Close();
					xmlWrite = null;
				}
			}
		}

		public static TemplateColumnCollection FromView(ColumnViewCollection columnViewSource)
		{
			TemplateColumnCollection tccReturn = new TemplateColumnCollection();
			foreach (ColumnView cvCurrent in columnViewSource)
			{
				// All settings are made before the column is added, so none raises an event. The
				// pixel width is converted into the collection's units when _Add calls
				// ChangeUnits.
				TemplateColumn colCurrent = new TemplateColumn();
				colCurrent.NameMask = cvCurrent.Column.Name;
				colCurrent.SetFromCopy(cvCurrent.Column, true);
				// TemplatePosition lets a later ApplyTo restore the captured order.
				colCurrent.Placement = TemplateColumn.MergePosition.TemplatePosition;
				colCurrent.ColumnWidth = new Length<Pixel>(cvCurrent.Width);
				colCurrent.Visible = cvCurrent.Visible;
				tccReturn.Add(colCurrent);
			}
			return tccReturn;
		}

		public static TemplateColumnCollection FromColumns(ColumnCollection columnSource)
		{
			TemplateColumnCollection tccReturn = new TemplateColumnCollection();
			tccReturn.MeasureUnits = columnSource.MeasureUnits;
			foreach (Column colCurrent in columnSource)
			{
				TemplateColumn tcCurrent = new TemplateColumn();
				tcCurrent.NameMask = colCurrent.Name;
				// Added before the copy, so Placement and Visible below raise change events on the
				// new collection.
				tccReturn.Add(tcCurrent);
				tcCurrent.SetFromCopy(colCurrent, true);
				tcCurrent.Placement = TemplateColumn.MergePosition.TemplatePosition;
				tcCurrent.Visible = true;
			}
			return tccReturn;
		}

		public static String MakeLayoutFileName(String strFileName)
		{
			if (String.IsNullOrEmpty(strFileName))
				return String.Empty;

			// An existing ".layout" extension, in any letter case, is kept. Otherwise it is
			// appended, so "report.xml" becomes "report.xml.layout". Null or empty input gives an
			// empty string.
			if (String.Compare(Path.GetExtension(strFileName), ".layout", StringComparison.OrdinalIgnoreCase) == 0)
				return Path.Combine(Path.GetDirectoryName(strFileName) ?? String.Empty, Path.GetFileName(strFileName));
			else
				return Path.Combine(Path.GetDirectoryName(strFileName) ?? String.Empty, Path.GetFileName(strFileName) + ".layout");
		}
		#endregion

		#region Column change event.

		protected internal virtual void OnColumnChange(ColumnChangeType lctChange, Int32 nIndex)
		{
			this._intChangeCount++;
			if (this._evtColumnChange != null)
				this._evtColumnChange(this, new TemplateColumnChangeEventArgs(lctChange, nIndex));
		}

		public event TemplateColumnChangeEventHandler ColumnChange
		{
			add { this._evtColumnChange += value;}
			remove { this._evtColumnChange -= value;}
		}
		#endregion

		#region Internals

		internal void FireChanged(Int32 intColumn)
		{
			this.OnColumnChange(ColumnChangeType.Changed, intColumn);
		}

		internal bool MoveItem(TemplateColumn cvMove, Int32 nAmount)
		{
			Int32 intStart = this._lstColumns.IndexOf(cvMove);
			if (intStart == -1)
				return false;
			// For example, in a list of four, moving index 1 by +2 gives intEnd 3. After the
			// removal the list has three items, so inserting at 3 puts the column last. Moving
			// index 0 by -1 gives -1 and returns false without any change.
			int intEnd = intStart + nAmount;
			if (intEnd < 0 || intEnd >= this._lstColumns.Count)
				return false;

			this.OnColumnChange(ColumnChangeType.Removing, intStart);
			this._lstColumns.RemoveAt(intStart);
			this.OnColumnChange(ColumnChangeType.Removed, intStart);
			this._lstColumns.Insert(intEnd, cvMove);
			// Only positions from the smaller of the two indexes onward change, so renumbering
			// starts there.
			this._UpdateOrdinals(Math.Min(intStart, intEnd));
			this.OnColumnChange(ColumnChangeType.Added, intEnd);
			return true;
		}
		#endregion

		#region Private.

		private int _Add(TemplateColumn value)
		{
			int index = this._lstColumns.Count;
			// The parent is set before ChangeUnits and the event, so any change raised from here
			// reaches this collection.
			value.Parent = this;
			this._lstColumns.Add(value);
			this._UpdateOrdinals(index);
			value.ChangeUnits(this._distanceUnit);
			this.OnColumnChange(ColumnChangeType.Added, index);
			return index;
		}

		private void _Insert(int index, TemplateColumn value)
		{
			value.Parent = this;
			this._lstColumns.Insert(index, value);
			this._UpdateOrdinals(index);
			value.ChangeUnits(this._distanceUnit);
			this.OnColumnChange(ColumnChangeType.Added, index);
		}

		private void _UpdateOrdinals(int intStart)
		{
			// After this loop, each column from intStart onward has an Ordinal equal to its list
			// index.
			for (int intIndex = intStart; intIndex < _lstColumns.Count; intIndex++)
				_lstColumns[intIndex].Ordinal = intIndex;
		}
		#endregion
	}
}
