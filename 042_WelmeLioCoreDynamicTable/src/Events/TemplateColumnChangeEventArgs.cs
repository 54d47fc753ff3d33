using System;


namespace WelmeLio.Core.DynamicTable.Events
{
    /// <summary>
    /// Defines the aguments to communicate changes to template columns
    /// </summary>
    public class TemplateColumnChangeEventArgs
    {
		private readonly ColumnChangeType _ctChange;
		private readonly int _nIndex;

		/// <summary>
		/// Initializes a new instance of the <see cref="TemplateColumnChangeEventArgs"/> class.
		/// </summary>
		/// <param name="ctChange">The CT change.</param>
		public TemplateColumnChangeEventArgs(ColumnChangeType ctChange) 
			: this(ctChange, -1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TemplateColumnChangeEventArgs"/> class.
		/// </summary>
		/// <param name="ctChange">The CT change.</param>
		/// <param name="nIndex">Index of the n.</param>
		public TemplateColumnChangeEventArgs(ColumnChangeType ctChange, int nIndex)
		{
			_ctChange = ctChange;
			_nIndex = nIndex;
		}

		/// <summary>
		/// Gets the change type
		/// </summary>
		/// <value>The type of the change.</value>
		public ColumnChangeType Change{
		   get {return _ctChange;}
		}

		/// <summary>
		/// Gets the index.
		/// </summary>
		/// <value>The index.</value>
		public int Index
		{
			get { return _nIndex; }
		}
    }
}
