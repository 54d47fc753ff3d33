/*
 * Decides whether a file passes a pair of accept and reject collections by checking one merged,
 * sorted list of their filters. The list is rebuilt only when either collection's Version differs
 * from the one recorded at the last rebuild.
 */
using WelmeLio.Core.IO.FileSystem.Structure;
using System.Collections.Generic;

namespace WelmeLio.Core.IO.FileSystem.DeviceFilter
{
	public class FilterAcceptReject
	{
		readonly FilterCollection _scFilterAccept;
		readonly FilterCollection _scFilterReject;

		List<Filter> _lstTestFilters;
		/// <summary>
		/// -1 never equals a collection's starting version of 0, so the first test always builds
		/// the list.
		/// </summary>
		int _nVerAccept = -1;
		int _nVerReject = -1;

		#region Construction

		public FilterAcceptReject()
		{
			_scFilterAccept = new FilterCollection(true);
			_scFilterReject = new FilterCollection(false);
		}

		#endregion

		#region Public Properties

		public FilterCollection AcceptFilter { get { return _scFilterAccept; } }
		public FilterCollection RejectFilter { get { return _scFilterReject; } }

		#endregion

		#region Public Methods

		/// <summary>
		/// With no filters at all, every entry passes. Otherwise directories always pass and files
		/// are tested by name.
		/// </summary>
		public bool TestFile(FileRecord fileTest)
		{
			if (UpdateTestArray())
			{
				if (fileTest.IsDirectory()) { return true; }
				return TestValue(fileTest.Name);
			}
			return true;
		}
		public bool TestFile(string strFileName)
		{
			if (UpdateTestArray()) { return TestValue(strFileName); }
			return true;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The first filter in sorted order that matches decides; a name that no filter matches is
		/// rejected when accept filters exist, and accepted when only reject filters are set.
		/// </summary>
		bool TestValue(string strFileName)
		{
			for (int loop = 0; loop < _lstTestFilters.Count; loop++)
			{
				if (_lstTestFilters[loop].IsMatch(strFileName)) { return _lstTestFilters[loop].Accept; }
			}
			return _scFilterAccept.Count == 0;
		}
		bool UpdateTestArray()
		{
			if (_scFilterAccept.Count > 0 || _scFilterReject.Count > 0)
			{
				if (_nVerAccept != _scFilterAccept.Version || _nVerReject != _scFilterReject.Version)
				{
					_lstTestFilters = new List<Filter>();
					_lstTestFilters.AddRange(_scFilterAccept);
					_lstTestFilters.AddRange(_scFilterReject);
					// Filter.CompareTo puts reject filters, with negative weightings, before
					// accept filters unless both weightings truncate to 0. Ascending order within
					// each group decides which match wins.
					_lstTestFilters.Sort();
					_nVerAccept = _scFilterAccept.Version;
					_nVerReject = _scFilterReject.Version;
				}
				return true;
			}
			return false;
		}

		#endregion
	}
}
