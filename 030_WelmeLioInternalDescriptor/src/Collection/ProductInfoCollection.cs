using WelmeLio.Core.Architecture.Loader;
using WelmeLio.Internal.Descriptor.Interface;
using System;

namespace WelmeLio.Internal.Descriptor.Collection
{
    /// <summary>
    /// A loaded set of products, searched by code.
    /// </summary>
    public class ProductInfoCollection : TypedObjectLoader<IProductInfo>
    {

        /// <summary>
        /// Returns the product with the given code
        /// </summary>
        /// <param name="strProductCode"></param>
        /// <returns></returns>
        public IProductInfo Find(string strProductCode)
        {
            int i = IndexOf(strProductCode);

            if(0 <= i)
            { 
                return base[i];
            }
            return null;
 
        }

        /// <summary>
        /// Returns the index of the given product code
        /// </summary>
        /// <param name="strProductCode"></param>
        /// <returns></returns>
        public int IndexOf(string strProductCode)
        {
            for(int i=0;i<Count;i++)
            { 
                if(string.Compare(this[i].Code, strProductCode, StringComparison.OrdinalIgnoreCase) == 0)
                { 
                    return i;
                }
            }
            return -1;
        }
    }
}
