namespace WelmeLio.Core.Forms.Dialogs.Search
{
	/// <summary>
	/// Interface for containers that can provid searchable instances for searching their content
	/// </summary>
	public interface ISearchableContainer
	{
		/// <summary>
		/// Indicates whether content is available to search
		/// </summary>
		bool HaveSearchableContent
		{
			// Callers can check this before asking for a search instance, so that one is not
			// created for empty content.
			get;
		}
     
		/// <summary>
		/// Creates a search instance for this object
		/// </summary>
		/// <returns>Constructed SearchableInstance</returns>
		SearchableInstance CreateSearchInstance();
	}
}
