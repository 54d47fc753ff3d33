namespace WelmeLio.Core.IO.FileSystem.Constant
{
	/// <summary>
	/// How much of two file records a compare looks at; each level adds to the one before.
	/// </summary>
	public enum CompareDeapth
	{
		/// <summary>Names only, case insensitively.</summary>
		Quick,
		/// <summary>Names, then size and last write time.</summary>
		Medium,
		/// <summary>The name Operation.Comparer uses for Medium.</summary>
		Shallow = Medium,
		/// <summary>As Medium, then last access and creation times.</summary>
		Deep
	}
}
