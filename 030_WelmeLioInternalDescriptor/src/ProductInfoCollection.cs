/*
 * A TypedObjectLoader of ProductInfo with lookup by code; IndexOf scans in order with an ordinal
 * case-insensitive comparison, and Find returns that entry or null.
 */
using WelmeLio.Core.Loader;
using System;

namespace WelmeLio.Internal.Descriptor
{
	public class ProductInfoCollection : TypedObjectLoader<ProductInfo>
	{
		public ProductInfo Find (string strProductCode)
		{
			int nIndex = this.IndexOf (strProductCode);
			if (nIndex != -1)
			{
				return this [nIndex];
			}
			return null;
		}

		public int IndexOf (string strProductCode)
		{
			// The first match wins, so for a duplicated code later entries are never returned;
			// "abc" matches "ABC".
			for (int i = 0; i < this.Count; i++)
			{
				if (String.Compare (this [i].Code, strProductCode, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
