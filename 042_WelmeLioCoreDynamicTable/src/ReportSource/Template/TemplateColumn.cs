/*
 * Holds one column rule of a layout template: a name mask plus display settings, where a null
 * nullable setting means the rule leaves it unset. While the column is attached to a
 * TemplateColumnCollection, each public setter that changes a value reports to the parent's
 * FireChanged with this column's Ordinal, and widths are held in the parent's MeasureUnits. A
 * detached column stores widths as given and raises nothing. FromXML and ToXML map a "column"
 * element's attributes onto the fields. Equality, ordering and hashing depend only on the name
 * mask, compared ordinally, and CompareTo also accepts a plain string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.Measurement.Distance;
using WelmeLio.Core.Measurement.Distance.Interface;
using WelmeLio.Core.Measurement.Distance.Units.Machine;
using WelmeLio.Core.DynamicTable.Interfaces;
using System.Xml;
using WelmeLio.Core.DynamicTable.Extensions;
using System.Globalization;

namespace WelmeLio.Core.DynamicTable.ReportSource.Template
{
	/// <summary>
	/// Summary description for TemplateColumn.
	/// </summary>
	public class TemplateColumn : IColumnDescriptor, IComparable
	{
		/// <summary>
		/// Applied by TemplateColumnCollection.ApplyTo. TemplatePosition moves a matched column to
		/// this template's index, Left moves it to index 0, Right moves it to the last index, and
		/// DontMove leaves it where it is.
		/// </summary>
		public enum MergePosition 
		{
			DontMove				= 0,	// Keep the position from this layout
			TemplatePosition		= 1,	// Move to the position defined in this template
			Left					= 2,	// Move to the left
			Right					= 3,	// Move to the Right
		};

		private TemplateColumnCollection		_ccParent = null;		// parent collection to which this Column belongs
		private string							_strNameMask = string.Empty;
		private MergePosition					_mpPlacement = MergePosition.DontMove;
		private bool							_bVisible = true;
		private ILength							_lenColumnWidth = null;
		private Column.StorageType				_ctType = Column.StorageType.Text;
		private string							_strFormat = string.Empty;
		private string							_strNullText = string.Empty;
		/// <summary>
		/// Nullable settings (read-only, wrap, alignment, text editor) stay null unless set, and
		/// ToXML omits a null setting.
		/// </summary>
		private bool?							_bReadOnly = null;
		/// <summary>
		/// Stays -1 until a collection assigns the list index in _UpdateOrdinals, so a detached
		/// column reports -1.
		/// </summary>
		private int								_nOrdinal = -1;
		/// <summary>
		/// A null output width is what AutoWidth reports as true.
		/// </summary>
		private ILength							_lenOutputWidth = null;
		private bool?							_bAllowWrap = null;
		private Column.HAlignment?				_alAlignment = null;
		private bool?							_bUseTextEditor = null;

		public TemplateColumn()
		{
		}

		internal TemplateColumn(string strName, Column.StorageType ctType)
		{
			this._strNameMask = Column.CleanName(strName, 0);
			this._ctType = ctType;
			// Name and type are set first so that AutoConfigure(true) works from them.
			this.AutoConfigure(true);
		}

		internal TemplateColumn(string strName, TemplateColumn colCopy)
			: this (colCopy)
		{
			this._strNameMask = Column.CleanName(strName, 0);
		}

		internal TemplateColumn(TemplateColumn colCopy)
		{
			this._strNameMask = colCopy._strNameMask;
			this._mpPlacement = colCopy._mpPlacement;
			this._bVisible = colCopy._bVisible;
			// Width lengths are cloned so the copy and the source never share one ILength
			// instance; the nullable settings are value types and are copied as they are.
			if (colCopy._lenColumnWidth != null)
				this._lenColumnWidth = (ILength)colCopy._lenColumnWidth.Clone();
			else
				this._lenColumnWidth = null;

			this._ctType = colCopy._ctType;
			this._strFormat = colCopy._strFormat;
			this._strNullText = colCopy._strNullText;
			this._bReadOnly = colCopy._bReadOnly;
			this._nOrdinal = colCopy._nOrdinal;

			if (colCopy._lenOutputWidth != null)
				this._lenOutputWidth = (ILength)colCopy._lenOutputWidth.Clone();
			else
				this._lenOutputWidth = null;
			this._bAllowWrap = colCopy._bAllowWrap;
			this._alAlignment = colCopy._alAlignment;
			this._bUseTextEditor = colCopy._bUseTextEditor;
		}

		internal TemplateColumnCollection Parent
		{
			get { return this._ccParent; }
			set { this._ccParent = value; }
		}

		public string NameMask
		{
			get { return this._strNameMask; }
			set
			{
				value = Column.CleanName(value, 0);
				// The comparison ignores case, so a new mask that differs only in letter case is
				// neither stored nor reported.
				if (String.Compare(value, this._strNameMask, StringComparison.OrdinalIgnoreCase) != 0)
				{
					this._strNameMask = value;
					this._FireChanged();
				}
			}
		}

		public MergePosition Placement
		{
			get { return this._mpPlacement; }
			set
			{
				if (!Object.Equals(value, this._mpPlacement))
				{
					this._mpPlacement = value;
					this._FireChanged();
				}
			}
		}

		public bool Visible
		{
			get { return this._bVisible; }
			set
			{
				if (this._bVisible != value)
				{
					this._bVisible = value;
					this._FireChanged();
				}
			}
		}

		public ILength ColumnWidth
		{
			get { return this._lenColumnWidth; }
			set
			{
				// With a parent, the width is stored in the parent's units; without one it is
				// cloned as given. A null value clears the width.
				if (!Object.Equals(value, this._lenColumnWidth))
				{
					if (this._ccParent != null)
						this._lenColumnWidth = LengthHelper.Convert(value, this._ccParent.MeasureUnits);
					else
						this._lenColumnWidth = (value != null) ? (ILength)value.Clone() : null;
					this._FireChanged();
				}
			}
		}

		public Column.StorageType ColumnType
		{
			get { return this._ctType; }
			set
			{
				if (!Object.Equals(value, this._ctType))
				{
					this._ctType = value;
					this._FireChanged();
				}
			}
		}

		public string Format
		{
			get { return this._strFormat; }
			set
			{
				if (!Object.Equals(value, this._strFormat))
				{
					this._strFormat = value;
					this._FireChanged();
				}
			}
		}

		public string NullText
		{
			get { return this._strNullText; }
			set
			{
				if (!Object.Equals(value, this._strNullText))
				{
					this._strNullText = value;
					this._FireChanged();
				}
			}
		}

		public bool? ReadOnly
		{
			get { return this._bReadOnly; }
			set
			{
				if (!Object.Equals(value, this._bReadOnly))
				{
					this._bReadOnly = value;
					this._FireChanged();
				}
			}
		}

		public int Ordinal
		{
			get { return this._nOrdinal; }
			// Set only by the owning collection, and it raises no change, since renumbering is not
			// an edit of the column.
			internal set { this._nOrdinal = value; }
		}

		public ILength OuputWidth
		{
			get { return this._lenOutputWidth; }
			set
			{
				if (!Object.Equals(value, this._lenOutputWidth))
				{
					if (this._ccParent != null)
						this._lenOutputWidth = LengthHelper.Convert(value, this._ccParent.MeasureUnits);
					else
						this._lenOutputWidth = (value != null) ? (ILength)value.Clone() : null;
					this._FireChanged();
				}
			}
		}

		public bool AutoWidth
		{
			get { return (this._lenOutputWidth == null); }
		}

		public bool? AllowWrap
		{
			get { return this._bAllowWrap; }
			set
			{
				if (!Object.Equals(value, this._bAllowWrap))
				{
					this._bAllowWrap = value;
					this._FireChanged();
				}
			}
		}

		public Column.HAlignment? Alignment
		{
			get { return this._alAlignment; }
			set
			{
				if (!Object.Equals(value, this._alAlignment))
				{
					this._alAlignment = value;
					this._FireChanged();
				}
			}
		}

		public bool? UseTextEditor
		{
			get { return this._bUseTextEditor; }
			set
			{
				if (!Object.Equals(value, this._bUseTextEditor))
				{
					this._bUseTextEditor = value;
					this._FireChanged();
				}
			}
		}

		public IDistanceUnit MeasureUnits
		{
			get
			{
				if (this._ccParent != null)
					return this._ccParent.MeasureUnits;
				else
					return null;
			}
		}

		public Double? GetColumnWidth()
		{
			if (this._lenColumnWidth != null)
				return Math.Round(this._lenColumnWidth.Value, 4);
			else
				return null;
		}

		/// <summary>
		/// Takes a number in the parent's units; for example, 120 with Pixel units becomes a
		/// 120-pixel length. Without a parent, or with null, the width is cleared. Unlike the
		/// ColumnWidth property, this method raises no change event.
		/// </summary>
		public void SetColumnWidth(Double? dblWidth)
		{
			if (this._ccParent != null && dblWidth.HasValue)
				this._lenColumnWidth = LengthHelper.FromUnits(dblWidth.Value, this._ccParent.MeasureUnits);
			else
				this._lenColumnWidth = null;
		}

		public Double? GetOutputWidth()
		{
			// Rounds to four decimals, so 12.345678 is returned as 12.3457.
			if (this._lenOutputWidth != null)
				return Math.Round(this._lenOutputWidth.Value, 4);
			else
				return null;
		}

		public void SetOutputWidth(Double? dblWidth)
		{
			if (this._ccParent != null && dblWidth.HasValue)
				this._lenOutputWidth = LengthHelper.FromUnits(dblWidth.Value, this._ccParent.MeasureUnits);
			else
				this._lenOutputWidth = null;
		}

		/// <summary>
		/// Returns -1 when no width is set. The cast truncates, so a width of 99.7 pixels gives 99.
		/// </summary>
		public Int32 ColumnWidthInPixels()
		{
			if (this._lenColumnWidth != null)
				return (Int32)((Length<Pixel>.FromLength(this._lenColumnWidth).Value));
			else
				return -1;
		}

		public void UpdateType(Column.StorageType ctNew, Boolean bConfigure)
		{
			// AutoConfigure runs only when the type actually changes and bConfigure is true; the
			// change event is raised in either case.
			if (!Object.Equals(ctNew, this._ctType))
			{
				this._ctType = ctNew;
				if (bConfigure)
					this.AutoConfigure(true);
				this._FireChanged();
			}
		}

		public bool MoveItem(int nAmount)
		{
			if (this._ccParent != null)
				return this._ccParent.MoveItem(this, nAmount);
			else
				return false;
		}

		public void Delete()
		{
			if (this._ccParent != null)
				this._ccParent.Remove(this);
		}

		#region Internals

		internal void ChangeUnits(IDistanceUnit distanceUnit)
		{
			// Converts only a width whose unit is not the target unit, so repeated calls with the
			// same unit leave the lengths untouched.
			if (this._lenColumnWidth != null && this._lenColumnWidth.Unit != distanceUnit)
				this._lenColumnWidth = LengthHelper.Convert(this._lenColumnWidth, distanceUnit);
			if (this._lenOutputWidth != null && this._lenOutputWidth.Unit != distanceUnit)
				this._lenOutputWidth = LengthHelper.Convert(this._lenOutputWidth, distanceUnit);
		}

		internal static TemplateColumn FromXML(TemplateColumnCollection ccParent, XmlTextReader xmlRead)
		{
			TemplateColumn tcReturn = new TemplateColumn();
			// The parent is set before the attributes are read because the width attributes are
			// converted with ccParent.MeasureUnits.
			tcReturn._ccParent = ccParent;
			for (Boolean f = xmlRead.MoveToFirstAttribute(); f; f = xmlRead.MoveToNextAttribute())
				tcReturn._SetNamedValue(ccParent, xmlRead.Name, xmlRead.Value, false);

			tcReturn.AutoConfigure(false);
			return tcReturn;
		}

		internal static void ToXML(TemplateColumn colSource, XmlTextWriter twOut)
		{
			twOut.WriteStartElement("column");
			twOut.WriteAttributeString("namemask", colSource.NameMask);
			twOut.WriteAttributeString("type", colSource.ColumnType.ToString());
			twOut.WriteAttributeString("placement", colSource.Placement.ToString());
			twOut.WriteAttributeString("visible", colSource.Visible.ToString());
			if (colSource.ColumnWidth != null)
				twOut.WriteAttributeString("columnwidth", colSource.ColumnWidth.Value.ToString(CultureInfo.InvariantCulture));
			if (colSource.Format.Length > 0)
				twOut.WriteAttributeString("format", colSource.Format);
			if (colSource.NullText.Length > 0)
				twOut.WriteAttributeString("nulltext", colSource.NullText);
			// Only true is written, so a ReadOnly of false and one of null both come back as null
			// after a reload.
			if (colSource.ReadOnly == true)
				twOut.WriteAttributeString("readonly", "true");
			if (colSource.OuputWidth != null)
				twOut.WriteAttributeString("outputwidth", colSource.OuputWidth.Value.ToString(CultureInfo.InvariantCulture));
			if (colSource.AllowWrap != null)
				twOut.WriteAttributeString("allowwrap", colSource.AllowWrap.Value ? "true" : "false");
			if (colSource.Alignment != null)
				twOut.WriteAttributeString("alignment", colSource.Alignment.ToString());
			if (colSource.UseTextEditor != null)
				twOut.WriteAttributeString("usetexteditor", colSource.UseTextEditor.Value ? "true" : "false");

			twOut.WriteEndElement();
		}

		private void _FireChanged()
		{
			// A detached column has no one to notify.
			if (this._ccParent == null)
				return;

			this._ccParent.FireChanged(this._nOrdinal);
		}

		private void _SetNamedValue(TemplateColumnCollection ccParent, String strName, String strValue, bool bThrow)
		{
			try
			{
				// ArgumentException and FormatException are swallowed when bThrow is false, so bad
				// values and unknown names are skipped.
				switch (strName.ToLower())
				{
					case "namemask":		this._strNameMask = Column.CleanName(strValue, 0); break;
					// A type of "string", in any letter case, is read as "text"; other names are
					// parsed as StorageType names, ignoring case.
					case "type":			strValue = String.Compare("string", strValue, StringComparison.OrdinalIgnoreCase) == 0 ? "text" : strValue;
											this._ctType = (Column.StorageType)Enum.Parse(typeof(Column.StorageType), strValue, true); break;
					case "placement":		this._mpPlacement = (MergePosition)Enum.Parse(typeof(MergePosition), strValue, true); break;
					case "visible":			this._bVisible = Boolean.Parse(strValue); break;
					case "columnwidth":		this._lenColumnWidth = LengthHelper.FromUnits(Double.Parse(strValue, CultureInfo.InvariantCulture), ccParent.MeasureUnits); break;
					case "format":			this._strFormat = strValue; break;
					case "nulltext":		this._strNullText = strValue; break;
					case "readonly":		this._bReadOnly = Boolean.Parse(strValue); break;
					case "outputwidth":		this._lenOutputWidth = LengthHelper.FromUnits(Double.Parse(strValue, CultureInfo.InvariantCulture), ccParent.MeasureUnits); break;
					case "allowwrap":		this._bAllowWrap = Boolean.Parse(strValue); break;
					case "alignment":		this._alAlignment = (Column.HAlignment)Enum.Parse(typeof(Column.HAlignment), strValue, true); break;
					case "usetexteditor":	this._bUseTextEditor = Boolean.Parse(strValue); break;
					// Thrown as a FormatException so the catch below handles unknown names under
					// the same bThrow rule as bad values.
					default:				throw new System.FormatException("The parameter '" + strName + "' is unknown.");
				}
			}
			catch (ArgumentException)
			{
				if (bThrow)
					throw;
			}
			catch (FormatException)
			{
				if (bThrow)
					throw;
			}
		}
		#endregion

		public override String ToString()
		{
			return this.NameMask;
		}

		public override Boolean Equals(Object obj)
		{
			// Equality is an ordinal, case-sensitive comparison of the mask, so List.Contains and
			// IndexOf in the collection treat two columns with the same mask as equal.
			return this.CompareTo(obj) == 0;
		}

		public override Int32 GetHashCode()
		{
			// Hashes the same field that Equals compares, which keeps hashing consistent with
			// equality.
			return this._strNameMask.GetHashCode();
		}

		public Int32 CompareTo(Object obj)
		{
			TemplateColumn colCompare = obj as TemplateColumn;
			if (colCompare != null)
			{
				return String.CompareOrdinal(this._strNameMask, colCompare._strNameMask);
			}
			else
			{
				String strCompare = obj as String;
				if (strCompare != null)
				{
					return String.CompareOrdinal(this._strNameMask, strCompare);
				}
				else
				{
					// Any object that is neither a TemplateColumn nor a string, including null,
					// sorts before this column.
					return -1;
				}
			}
		}
	}


}
