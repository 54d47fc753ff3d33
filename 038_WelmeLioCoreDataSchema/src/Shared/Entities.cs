using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data.Schema.Shared
{
    /// <summary>
    /// Represents a model of a data schema.
    /// </summary>
    public class Entities
    {
        #region Properties
        /// <summary>A collection of tables.</summary>
        public TableCollection Tables
        {
            // Tables and views are independent collections, so a view may share a table's name;
            // uniqueness holds only within each collection.
            get { return _tcTables; }
        }

        /// <summary>A collection of views.</summary>
        public TableCollection Views
        {
            get { return _tcViews; }
        }
        #endregion Properties

        #region Fields
        // Members
        private readonly TableCollection _tcTables = new TableCollection();
        private readonly TableCollection _tcViews = new TableCollection();
        #endregion Fields
    }
}
