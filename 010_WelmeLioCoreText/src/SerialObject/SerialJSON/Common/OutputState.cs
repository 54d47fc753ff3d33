/*
 * Records every non-null object written, by reference identity, to spot objects met again during
 * output. CheckCircular returns true only for a repeat seen while writer.Depth is above 0; a
 * repeat at depth 0 returns false.
 */
using WelmeLio.Core.Collections.Extras;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Interface;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Common
{
	public class OutputState
	{
		private readonly Dictionary<object, int> _dictObjectID = new Dictionary<object, int>(ReferenceComparer<object>.Default);

		public OutputState()
		{
		}

		public bool CheckCircular(object objAdd, IJSONWriter writer, out int intID)
		{
			intID = -1;
			if (objAdd == null)
			{
				return false;
			}
			// On a first sighting TryGetValue leaves intID at 0. Callers therefore see -1 for
			// null, 0 for a new object and the stored ID for a repeat.
			if (!_dictObjectID.TryGetValue(objAdd, out intID))
			{
				_dictObjectID.Add(objAdd, _dictObjectID.Count + 1);
			}
			else
			{
				if (writer.Depth > 0)
					return true;
			}
			return false;
		}
	}
}
