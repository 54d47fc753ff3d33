/*
 * Reads a named bool property of an object through reflection, optionally inverted, for subclasses
 * to poll through Value.
 */
using System;
using System.Reflection;

namespace WelmeLio.Core.Architecture.Threading.Specialised
{
	public class PropertyMonitor
	{
		private object _objMonitor = null;
		private PropertyInfo _piMonitor = null;
		private bool _bMonInvert = false;

		public PropertyMonitor(object objSource, string strPropertyName, bool bInvert)
		{
			SetMonitorProperty(objSource, strPropertyName, bInvert);
		}


		protected bool Value
		{
			get
			{
				bool bValue = false;

				if (_objMonitor != null)
				{
					bValue = (bool)_piMonitor.GetValue(_objMonitor, null);
					bValue = _bMonInvert ? !bValue : bValue;
				}

				return bValue;
			}
		}

		private void SetMonitorProperty(object objSource, string strPropertyName, bool bInvert)
		{
			Type objType = objSource.GetType();
			// Yields null when no public property of that name has type bool; the monitor then
			// stays unbound, and Value returns false even when inverted.
			_piMonitor = objType.GetProperty(strPropertyName, typeof(bool));
			_bMonInvert = bInvert;

			if (_piMonitor != null)
			{
				_objMonitor = objSource;
			}
			else
			{
				_objMonitor = null;
			}
		}

	}
}
