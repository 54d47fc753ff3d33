/*
 * Holds one wildcard expression and a weighting that orders it among other filters. The weighting
 * depends on the expression and on whether the owning FilterCollection accepts or rejects. It is
 * recomputed whenever the owner changes.
 */
using WelmeLio.Core.Text.Extensions;
using System;

namespace WelmeLio.Core.IO.FileSystem.DeviceFilter
{
	public class Filter : ICloneable, IComparable
	{
		#region Member Variables

		readonly string _strExpression;

		/// <summary>
		/// Sort key, where 0 means not computed; UpdateWeighting recomputes only when it is 0.
		/// </summary>
		int _nWeighting;
		FilterCollection _fcOwner;

		#endregion

		#region Construction

		public Filter(string strExpression)
		{
			_strExpression = strExpression;
			UpdateWeighting();
		}

		#endregion

		#region ICloneable

		public object Clone() { return new Filter(_strExpression) { _nWeighting = _nWeighting }; }

		#endregion

		#region Public Properties

		public string Expression { get { return _strExpression; } }
		/// <summary>
		/// A filter with no owner counts as accepting.
		/// </summary>
		public bool Accept { get { return _fcOwner == null || _fcOwner._Accept; } }

		#endregion

		#region Public Methods

		public bool IsMatch(string strFileName) { return Search.IsWildcardMatch(strFileName, _strExpression, true); }
		/// <summary>
		/// Orders by weighting, then by ordinal expression. obj must be a non-null Filter, or the
		/// cast or field access throws.
		/// </summary>
		public int CompareTo(object obj)
		{
			int intRet;
			Filter objTest = (Filter)obj;

			#region Compaire
			intRet = _nWeighting.CompareTo(objTest._nWeighting);
			if (intRet == 0) { intRet = string.CompareOrdinal(_strExpression, objTest.Expression); }
			#endregion

			#region Return
			return intRet;
			#endregion
		}

		#endregion

		#region Internal Properties

		internal FilterCollection _Owner
		{
			get { return _fcOwner; }
			set
			{
				// The weighting is reset only on a real owner change, so its value and sign are
				// recomputed for the new owner.
				if (_fcOwner != value) { _nWeighting = 0; }
				_fcOwner = value;
				UpdateWeighting();
			}
		}

		#endregion

		#region Private Methods

		void UpdateWeighting()
		{
			if (_nWeighting == 0)
			{
				char[] charsExpresion = _strExpression.ToCharArray();
				int intStars = 0;
				int intDots = 0;
				for (int loop = 0; loop < charsExpresion.Length; loop++)
				{
					if (charsExpresion[loop] == '*') { intStars++; }
					if (charsExpresion[loop] == '.') { intDots++; }
				}
				// Adds the share of '*' weighted by 100 to the share of '.' weighted by 10, then
				// truncates. For example, "*.txt" gives 1/5·100 + 1/5·10 = 22, or -22 under a
				// reject owner.
				_nWeighting = (int)((intStars / (float)charsExpresion.Length) * 100 + (intDots / (float)charsExpresion.Length) * 10);
				if (!Accept) { _nWeighting *= -1; }
			}
		}
		void NotifyCollection()
		{
			if (_fcOwner != null) { _fcOwner.OnItemChanged(this); }
		}

		#endregion
	}
}
