using System.Collections.Generic;

using WelmeLio.Core.IO;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.DataOperation.Input;

namespace WelmeLio.Core.DynamicTable.Events
{
    /// <summary>
    /// Defines the aguments to communicate changes to a block of rows
    /// </summary>
    public class RowBlockChangeEventArgs
    {
        private readonly RowBlockChangeType _ctChange;
		private readonly IEnumerable<Row> _arowChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="RowBlockChangeEventArgs"/> class.
        /// </summary>
        /// <param name="ctChange">The CT change.</param>
        /// <param name="arowChanged">The changed rows.</param>
        public RowBlockChangeEventArgs(RowBlockChangeType ctChange, IEnumerable<Row> arowChanged)
        {
            _ctChange = ctChange;
            // The row sequence is held as given, not copied, so it reflects any later change to
            // the underlying collection.
            _arowChanged = arowChanged;
        }

        /// <summary>
        /// Gets the change type
        /// </summary>
        /// <value>The type of the change.</value>
        public RowBlockChangeType Change
        {
            get { return _ctChange; }
        }

        /// <summary>
        /// Gets the changed rows
        /// </summary>
        /// <value>The changed rows.</value>
        public IEnumerable<Row> Rows
        {
            get { return _arowChanged; }
        }
    }
}
