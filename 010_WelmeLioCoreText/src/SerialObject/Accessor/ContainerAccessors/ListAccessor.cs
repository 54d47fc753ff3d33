/*
 * Adapts list-like types with a single-argument Add, using the compiled Add and indexer-getter
 * delegates from the base class.
 */
using System;

using WelmeLio.Core.Text.SerialObject.Accessor.Interface;

namespace WelmeLio.Core.Text.SerialObject.Accessor.ContainerAccessors
{
    public class ListAccessor : ContainerAccessor, IContainerAccessorList
    {
        internal ListAccessor(ObjectAccessorCache objectAccessorCache, Type typeList) : base(objectAccessorCache
            , typeList)
        {
        }

        public object Item(object objContainer, int intIndex)
        {
            // The index is boxed into the argument array, so get_Item must take exactly one
            // parameter.
            return this.ItemCaller(objContainer, intIndex);
        }

        public override void Add(object objContainer, object objItem)
        {
            this.AddCaller(objContainer, objItem);
        }

        protected override int NumberAddParameters => 1;
    }
}
