/*
 * Describes products through an abstract ProductInfo that each product subclasses, and a typed
 * loader collection that looks them up by code, with Find built on IndexOf.
 */
using System;
using System.Drawing;
using WelmeLio.Core.Architecture.Loader;

namespace WelmeLio.Product.Descriptor
{
    public abstract class ProductInfo
    {
        public abstract string Code { get; }
        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract Image Icon { get; }
        public abstract string ProductPath { get; }
        public abstract string OnlineHome { get; }
        /// <summary>
        /// Returns 30 unless a subclass overrides it.
        /// </summary>
        public virtual int LicenseDuration { get { return 30; } }
        public abstract bool IsFree { get; }
        public virtual bool IsProduct { get { return true; } }

        public override string ToString()
        {
            // Shows the product's Name wherever the object is turned into text.
            return Name;
        }
    }

    public class ProductInfoCollection : TypedObjectLoader<ProductInfo>
    {
        public ProductInfo Find(string strProductCode)
        {
            int i = IndexOf(strProductCode);
            if (i != -1)
            {
                return this[i];
            }
            // Returns null instead of throwing when no product has the code.
            return null;
        }

        public int IndexOf(string strProductCode)
        {
            for (int i = 0; i < Count; i++)
            {
                // Ordinal, case-insensitive match, so "abc" finds Code "ABC"; if codes repeat, the
                // first match wins, and -1 means none matched.
                if (string.Compare(this[i].Code, strProductCode, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
