using WelmeLio.Core.Data.Schema.Shared;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Events;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Schema.Structure
{
    /// <summary>Represents a data set with typed fields.</summary>
    public class Table : ITable, IFieldContainerInt
    {
		/// <summary>
		/// Null until a containing collection calls SetParent; while it is null, renaming does no
		/// duplicate check.
		/// </summary>
		private ITableContainerInt _tableContainer; // Owning entity model

		// Table name
		string _strName = string.Empty;

		// Fields in the table
		private readonly FieldCollection _fdcFields;

		public event FieldChangeHandler FieldChanged;

		/// <summary>
		/// Create a new <see cref="Table"/>.
		/// </summary>
		public Table()
		{
			// The table registers itself as the field container, so all field events come back to
			// it.
			_fdcFields = new FieldCollection(this);
		}

		/// <summary>
		/// Create a new <see cref="Table"/> based on an array of <see cref="FieldRecord"/>s.
		/// </summary>
		/// <param name="lstTableFields"></param>
		protected internal Table(IEnumerable<FieldRecord> lstTableFields)
		{
			// These constructors leave the name empty and the parent null; the owning collection
			// sets the parent when the table is added.
			_fdcFields = new FieldCollection(this, lstTableFields);
		}

		/// <summary>
		/// Create a new <see cref="Table"/> based on an array of <see cref="FieldRecord"/>s.
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="lstTableFields"></param>
		protected internal Table(string strName, IEnumerable<FieldRecord> lstTableFields)
		{
            _strName = strName;
			_fdcFields = new FieldCollection(this, lstTableFields);
		}

		/// <summary>
		/// The name of the table.
		/// </summary>
		public virtual string Name
		{
            get { return _strName; }
            protected set
            {
                // If the name is unchanged there is no check, so a table can keep a name that only
                // it holds.
                if (!object.Equals(_strName, value))
                {
                    if (_tableContainer != null)
                        _tableContainer.CheckName(value);     // Throws if conflict
                    _strName = value;
                }
            }
		}

		/// <summary>
		/// The collection of fields in this table.
		/// </summary>
		public FieldCollection Fields
		{
			get { return _fdcFields; }
		}

		/// <summary>
		/// The collection of fields in this table.
		/// </summary>
		IFieldCollection ITable.Fields
		{
			get { return _fdcFields; }
		}

        /// <summary>
        /// Occurs when a field has changed either within this table or a nested table
        /// within the structure.
        /// </summary>
        protected internal virtual void OnFieldChanged(FieldChangeArgs.Action actChange, Field fldUpdate)
		{
			// The field collection calls the explicit interface version below, not this virtual
			// one, so overriding this method does not intercept events from the collection.
			if (this.FieldChanged != null)
			{
				this.FieldChanged(this, new FieldChangeArgs(actChange, fldUpdate));
			}
		}

		// Occurs when a field has changed either within this table or a nested table
		// within the structure.
		void IFieldContainerInt.OnFieldChanged(FieldChangeArgs.Action actChange, Field fldUpdate)
		{
			// Raises the event directly and does not route through the virtual OnFieldChanged.
			if (this.FieldChanged != null)
				this.FieldChanged(this, new FieldChangeArgs(actChange, fldUpdate));
		}

		// Set parent
		internal void SetParent(ITableContainerInt efcParent)
		{
			_tableContainer = efcParent;
		}
	}
}
