namespace WelmeLio.Core.Text.Parser.Breaks
{
	/// <summary>
	/// This abstract class defines the methods for a <see cref="Break" /> class.
	/// </summary>
	/// <remarks>
	/// Created: 09/02/2012.	Last Edit: 09/02/2012.
	/// </remarks>
	public abstract class Break
	{
		#region Props, Methods, etc.
		#region Parameters
		/// <summary>
		/// Owned breaks report ID and enabled changes to their owner before the new value is
		/// stored.
		/// </summary>
		private bool _bEnabled = true;
		private int _nID;
		internal BreakCollection _bcOwner = null;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="Break"/> class.
		/// </summary>
		/// <param name="nID">The ID for this breaking point.</param>
		/// <remarks>
		/// Created: 09/02/2012.	Last Edit: 09/02/2012.
		/// </remarks>
		public Break(int nID)
		{
			_nID = nID;
		}

		#region Property
		/// <summary>
		/// Gets or sets the ID of the option.
		/// </summary>
		/// <value>The ID.</value>
		/// <remarks>
		/// Created: 09/02/2012.	Last Edit: 05/03/2012.
		/// </remarks>
		public int ID
		{
			set
			{
				if (_bcOwner != null)
				{
					if (_nID != value)
					{
						// Relocate is called while ID still holds the old value, so the owner can
						// find the break under it.
						_bcOwner.Relocate(this, value);
					}
				}
				_nID = value;
			}
			get
			{
				return _nID;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating if this is enabled for searching.
		/// </summary>
		/// <value>The enabled.</value>
		/// <remarks>
		/// Created: 05/03/2012.	Last Edit: 05/03/2012.
		/// </remarks>
		public bool Enabled
		{
			set
			{
				if (_bcOwner != null)
				{
					if (_bEnabled != value)
					{
						// Recompile runs while Enabled still returns the old value.
						_bcOwner.Recompile();
					}
				}
				_bEnabled = value;
			}
			get
			{
				return _bEnabled;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Processes the char.
		/// </summary>
		/// <param name="cProcess">The c process.</param>
		/// <returns></returns>
		/// <remarks>
		/// Created: 08/04/2012.	Last Edit: 08/04/2012.
		/// </remarks>
		public abstract bool ProcessChar (char cProcess);
		/// <summary>
		/// Resets this instance.
		/// </summary>
		/// <remarks>
		/// Created: 08/04/2012.	Last Edit: 08/04/2012.
		/// </remarks>
		public abstract void Reset ();
		#endregion UpTickMethods

		#region Variable Properties
		/// <summary>
		/// Gets the size this token consumes when set.
		/// </summary>
		/// <value>The size.</value>
		/// <remarks>
		/// Created: 08/04/2012.	Last Edit: 08/04/2012.
		/// </remarks>
		public abstract int Size
		{get;}
		#endregion
		#endregion
	}
}
