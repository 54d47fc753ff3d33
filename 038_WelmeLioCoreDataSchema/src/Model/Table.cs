/*
 * Describes a logical table as a name, a field collection built from FieldRecord lists, and an
 * optional index collection, with a cached lookup of the identity field. Public constructors take
 * the fields directly. The protected ones let subclasses supply fields by overriding
 * FillTableFields, which runs inside the base constructor. Passing an IndexCollection hands it to
 * the table, which stops further Add and Remove calls on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Shared;

// Logical table, from a Model Level perspective

namespace WelmeLio.Core.Data.Schema.Model
{
    public class Table : ITable
    {
        readonly FieldCollection _fcTableFields;
        /// <summary>
        /// Stays null when a constructor without an IndexCollection is used, so Indexes can return
        /// null.
        /// </summary>
        readonly IndexCollection _indexCollection;
        readonly string _strName = string.Empty;
        /// <summary>
        /// -2 means not yet searched, -1 means searched with no identity field found, and any other
        /// value is the field's position.
        /// </summary>
        private int _intIdentityColumn = -2;

        public Table(IEnumerable<FieldRecord> lstTableFields)
        {
            _fcTableFields = new FieldCollection(lstTableFields);
        }

        public Table(string strName, IEnumerable<FieldRecord> lstTableFields)
        {
            _strName = strName;
            _fcTableFields = new FieldCollection(lstTableFields);
        }

        public Table(string strName, IEnumerable<FieldRecord> lstTableFields, IndexCollection indexCollection)
        {
            _strName = strName;
            _indexCollection = indexCollection;
            if (_indexCollection != null)
            {
                // Taking ownership here freezes the index collection against Add and Remove.
                _indexCollection.SetOwner(this);
            }
            _fcTableFields = new FieldCollection(lstTableFields);
        }

        protected Table(string strName)
        {
            List<FieldRecord> lstFields = new List<FieldRecord>();
            _strName = strName;
            // The virtual call runs before a derived constructor body. An override therefore
            // cannot rely on fields that the derived constructor sets.
            FillTableFields(lstFields);
            _fcTableFields = new FieldCollection(lstFields);
        }

        protected Table(string strName, IndexCollection indexCollection)
        {
            List<FieldRecord> lstFields = new List<FieldRecord>();
            _strName = strName;
            _indexCollection = indexCollection;
            if (_indexCollection != null)
            {
                _indexCollection.SetOwner(this);
            }
            FillTableFields(lstFields);
            _fcTableFields = new FieldCollection(lstFields);
        }

        public string Name => _strName;

        public FieldCollection Fields => _fcTableFields;
        IFieldCollection ITable.Fields => _fcTableFields;

        /// <summary>
        /// Returns the first field flagged as Identity, or null. The search runs once on first read
        /// and the result is reused, since the field collection is never replaced.
        /// </summary>
        public Field IdentityField
        {
            get
            {
                // Set up the cacheed identity column
                if (_intIdentityColumn == -2)
                {
                    _intIdentityColumn = -1; // mark no identity column
                    for (int intIndex = 0; intIndex < _fcTableFields.Count; intIndex++)
                    {
                        if (_fcTableFields[intIndex].Identity)
                        {
                            _intIdentityColumn = intIndex;
                            break;
                        }
                    }
                }
                if (_intIdentityColumn != -1)
                {
                    return _fcTableFields[_intIdentityColumn];
                }

                return null;
            }
        }
        public IndexCollection Indexes => _indexCollection;

        /// <summary>
        /// Takes a comma-separated list and trims each name. For example, "Id, Name" returns Id
        /// then Name, in the order given.
        /// </summary>
        public FieldCollection GetNamedFields(string strNameList)
        {
            List<Field> lstLocalFields = new List<Field>();
            foreach (string strField in strNameList.Split(','))
            {
                string strTrimmedField = strField.Trim();
                lstLocalFields.Add(_fcTableFields[strTrimmedField]);
            }

            return new FieldCollection(lstLocalFields);
        }

        /// <summary>
        /// The empty default leaves a subclass-built table with no fields.
        /// </summary>
        protected virtual void FillTableFields(List<FieldRecord> lstFields)
        {
        }

    }
}
