/*
 * Adds lookup of an item by position to the container accessor contract.
 */
using System;

namespace WelmeLio.Core.Text.Serialisation.Accessor.Interface
{
    public interface IContainerAccessorList : IContainerAccessor
    {
        Object Item(Object objContainer, int intIndex);
    }
}
