/*
 * Numbers objects by reference identity in the order they are first added, so that an ID met later
 * in the input can be turned back into its object. IDs start at 1, null is ignored, and an object
 * added twice keeps its first ID.
 */
using WelmeLio.Core.Collections.Extras;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Interface;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Common
{
	public class InputState
	{
		private readonly Dictionary<object, int> _dictObjectID = new Dictionary<object, int>(ReferenceComparer<object>.Default);
		private readonly Dictionary<int, object> _dictIDObject = new Dictionary<int, object>();

		public InputState()
		{
		}

		public void AddObject(object objAdd, IJSONIterator writer)
		{
			if (objAdd == null)
			{
				return;
			}
			int intID;
			if (!_dictObjectID.TryGetValue(objAdd, out intID))
			{
				// Count + 1 works because both dictionaries grow together and nothing is removed:
				// the first object gets 1, the second gets 2.
				intID = _dictObjectID.Count + 1;
				_dictObjectID.Add(objAdd, intID);
				_dictIDObject.Add(intID, objAdd);
			}
		}

		public object FindObject(int intID)
		{
			object objRetVal;
			if (_dictIDObject.TryGetValue(intID, out objRetVal))
				return objRetVal;
			return null;
		}
	}
}
