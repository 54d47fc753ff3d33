/*
 * A DataGrid column that stores a key in each cell but shows matching display text, editing
 * through one ComboBox it hosts inside the grid. SetSource fills the combo with _ListEntry
 * key/data pairs, from an enum or from two properties of a collection's items. Edit positions the
 * combo over the cell, selects the cell's key and only then hooks SelectedIndexChanged, so a user
 * change flags editing; Commit writes the selected key back, while Abort and ConcedeFocus unhook
 * it. Paint maps each stored key to its text by scanning the same item list.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;

namespace WelmeLio.Core.Forms.Data
{
	public class DataGridLookupColumn : DataGridColumnStyle
	{
		private class _ListEntry
		{
			private object objKey;
			private object objData;

			public _ListEntry( object objKey, object objData )
			{
				this.objKey = objKey;
				this.objData = objData;
			}

			public object Key { get { return objKey; } }
			public object Data { get { return objData; } }
			public override string ToString() { return objData.ToString(); }
		}

		#region Member Variables
		private ComboBox cbEditor;
		/// <summary>
		/// Set only by a user selection change after Edit; tells Commit whether there is anything
		/// to write.
		/// </summary>
		private bool bIsEditing;
		private StringFormat sfFormat;
		#endregion

		public DataGridLookupColumn()
		{ 
			cbEditor = new ComboBox();
			cbEditor.Visible = false;

			sfFormat = new StringFormat( StringFormat.GenericDefault );
			sfFormat.Alignment = StringAlignment.Near;
		}

		public void SetSource( Type typeEnumSource )
		{
			// Enum.GetValues and Enum.GetNames are both in value order, so index i pairs each
			// value with its name.
			Array arrEnum = Enum.GetValues( typeEnumSource );
			string[] arrDesc = Enum.GetNames( typeEnumSource );
			Type typeUnderlying = Enum.GetUnderlyingType( typeEnumSource );

			cbEditor.Items.Clear();
			if (arrEnum.Length > 0)
			{
				for (int i = 0; i < arrEnum.Length; i++ )
				{
					// Keys take the enum's underlying type so they match raw cell values, e.g. an
					// int-based enum gives boxed int keys; underscores in names become spaces, so
					// Not_Set shows as Not Set.
					_ListEntry li = new _ListEntry( Convert.ChangeType( arrEnum.GetValue(i), typeUnderlying), arrDesc[ i ].Replace( '_', ' ' ) );
					cbEditor.Items.Add( li );
				}
			}
		}

		public void SetSource( ICollection colData, string strKeyProperty, string strDataProperty )
			// strKeyProperty is the Value of the Combobox and the value stored in the DataGrid
		{
			cbEditor.Items.Clear();
			if (colData.Count > 0)
			{
				object[] arrattrs = new object [ colData.Count ];
				PropertyInfo piKey, piData;

				// Get the class structure of the collection's items
				colData.CopyTo( arrattrs, 0 );
				// The properties are looked up on the first item only, so every item must have
				// them; a name the first item lacks leaves piKey or piData null and the loop
				// throws.
				piKey = arrattrs[ 0 ].GetType().GetProperty( strKeyProperty );
				piData = arrattrs[ 0 ].GetType().GetProperty( strDataProperty );

				for (int i = 0; i < arrattrs.Length; i++ )
				{
					_ListEntry li = new _ListEntry( piKey.GetValue( arrattrs[i], null ), piData.GetValue(arrattrs[i], null) );
					cbEditor.Items.Add( li );
				}
			}
		}

		public ComboBox ComboBox { get { return cbEditor; } }

		public override HorizontalAlignment Alignment
		{
			get { return base.Alignment; }
			set
			{
				base.Alignment = value;
				// Keeps sfFormat in step so Paint draws text with the new alignment.
				UpdateAlignment();
			}
		}

		protected override void ConcedeFocus()
		{
			bIsEditing = false;
			// A new delegate for the same method and instance removes the handler added in Edit,
			// since delegates compare by target and method.
			cbEditor.SelectedIndexChanged -= new EventHandler( ComboBoxSelectedIndexChanged );
			cbEditor.Visible = false;
			base.ConcedeFocus();
		}

		protected override void Abort( int rowNum )
		{
			bIsEditing = false;
			cbEditor.SelectedIndexChanged -= new EventHandler( ComboBoxSelectedIndexChanged );
			Invalidate();
		}

		protected override bool Commit( CurrencyManager dataSource, int rowNum )
		{
			// Empty bounds shrink the editor out of sight; Visible is left as it was.
			cbEditor.Bounds = Rectangle.Empty;
			cbEditor.SelectedIndexChanged -= new EventHandler( ComboBoxSelectedIndexChanged );
			
			// Without a user selection change nothing is written and the commit still succeeds.
			if (!bIsEditing) return true;
			
			bIsEditing = false;
			try
			{
				object objValue = GetSelectedKey();
				SetColumnValueAtRow( dataSource, rowNum, objValue );
				Invalidate();
			}
			catch(Exception)
			{
				// If reading the key or writing the row throws, the edit is abandoned and false is
				// returned.
				Abort( rowNum );
				return false;
			}	
			return true;
		}

		protected override void Edit( CurrencyManager source,
			int					rowNum,
			Rectangle			bounds,
			bool				readOnly,
			string				instantText,
			bool				cellIsVisible )
		{
			object objValue = GetColumnValueAtRow( source, rowNum );

		    if( cellIsVisible  )
		    {
				cbEditor.Bounds = new Rectangle( bounds.X, bounds.Y, bounds.Width, bounds.Height );
				// The selection is set before the handler is attached, so this programmatic change
				// does not mark the cell as edited.
				SetSelectedKey( objValue );

				cbEditor.Visible = true;
				// Editing is enabled only when the column, its table style and the grid are all
				// not read-only.
				cbEditor.Enabled = !ReadOnly && !this.DataGridTableStyle.ReadOnly && !this.DataGridTableStyle.DataGrid.ReadOnly;
				cbEditor.SelectedIndexChanged += new EventHandler( ComboBoxSelectedIndexChanged );
			}
	        else
			{
				SetSelectedKey( objValue );
				cbEditor.Visible = false;
			}
	            
			if ( cbEditor.Visible )
				this.DataGridTableStyle.DataGrid.Invalidate(bounds);
		}

		protected override Size GetPreferredSize( Graphics g, Object value )
		{
			// Width is fixed at 100; heights follow the combo's PreferredHeight so each row fits
			// the editor.
			return new Size( 100, cbEditor.PreferredHeight );
		}

		protected override int GetMinimumHeight()
		{
			return cbEditor.PreferredHeight;
		}

		protected override int GetPreferredHeight( Graphics g, object value )
		{
			return cbEditor.PreferredHeight;
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			this.Paint( g, bounds, source, rowNum, false );
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			// The shorter overloads end here with a red background brush and a blue text brush.
			this.Paint( g, bounds, source, rowNum, Brushes.Red, Brushes.Blue, alignToRight );
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			object objValue = GetColumnValueAtRow( source, rowNum );
			object objData;
			Rectangle rcBounds = bounds;
					
			g.FillRectangle( backBrush, rcBounds );
			// Text starts 2 pixels below the cell top and the rectangle loses those 2 pixels at
			// the bottom.
			rcBounds.Offset( 0, 2 );
			rcBounds.Height -= 2;
			
			objData = GetKeyData( objValue );
			// When GetKeyData finds no entry, e.g. for a DBNull cell, the column's NullText is
			// drawn instead.
			if (objData != null)
				g.DrawString( objData.ToString(), DataGridTableStyle.DataGrid.Font, foreBrush, rcBounds, sfFormat );
			else
				g.DrawString( this.NullText, DataGridTableStyle.DataGrid.Font, foreBrush, rcBounds, sfFormat );
		}

		protected override void SetDataGridInColumn( DataGrid value )
		{
			base.SetDataGridInColumn( value );
			// The combo moves from its previous grid to the new one, so the cell rectangles Edit
			// gives it are in that grid's coordinates.
			if (cbEditor.Parent != null)
				cbEditor.Parent.Controls.Remove( cbEditor );
			if (value != null)
				value.Controls.Add( cbEditor );
		}

		#region Event Handling
		private void ComboBoxSelectedIndexChanged( object sender, EventArgs e )
		{
			bIsEditing = true;
			// Reports to the grid that the user has started editing this cell.
			ColumnStartedEditing( cbEditor );
		}
		#endregion

		#region Methods
		private void UpdateAlignment()
		{
			switch( this.Alignment )
			{
				case HorizontalAlignment.Left:
					sfFormat.Alignment = StringAlignment.Near;
					break;
				case HorizontalAlignment.Center:
					sfFormat.Alignment = StringAlignment.Center;
					break;
				case HorizontalAlignment.Right:
					sfFormat.Alignment = StringAlignment.Far;
					break;
			}
		}

		private object GetSelectedKey()
		{
			// Null when nothing is selected, and Commit then writes that null to the row.
			_ListEntry li = (_ListEntry) cbEditor.SelectedItem;
			if (li != null)
				return li.Key;
			return null;
		}

		private void SetSelectedKey( object objKey )
		{
			cbEditor.SelectedIndex = -1;
			for ( int i = 0; i < cbEditor.Items.Count; i++ )
			{
				_ListEntry li = (_ListEntry) cbEditor.Items[ i ];
				// Boxed Equals needs the same type, so int 1 doesn't match long 1. If nothing
				// matches, nothing is selected.
				if (li.Key.Equals( objKey ))
				{
					cbEditor.SelectedIndex = i;
					break;
				}
			}
		}

		private object GetSelectedData()
		{
			_ListEntry li = (_ListEntry) cbEditor.SelectedItem;
			if (li != null)
				return li.Data;
			return null;
		}

		/// <summary>
		/// Linear scan returning the first matching entry's Data, with the same same-type rule for
		/// Equals as SetSelectedKey.
		/// </summary>
		private object GetKeyData( object objKey )
		{
			for ( int i = 0; i < cbEditor.Items.Count; i++ )
			{
				_ListEntry li = (_ListEntry) cbEditor.Items[ i ];
				if (li.Key.Equals( objKey ))
					return li.Data;
			}
			return null;
		}
		#endregion
	}
}
