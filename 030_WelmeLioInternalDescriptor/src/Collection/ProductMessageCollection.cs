/*
 * A collection of IProductMessage objects whose loading behaviour comes entirely from
 * TypedObjectLoader.
 */
using WelmeLio.Core.Architecture.Loader;
using WelmeLio.Internal.Descriptor.Interface;

namespace WelmeLio.Internal.Descriptor.Collection
{
    public class ProductMessageCollection : TypedObjectLoader<IProductMessage>
    {
    }
}
