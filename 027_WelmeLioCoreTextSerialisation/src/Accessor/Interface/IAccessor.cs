/*
 * Base contract giving every accessor its owning ObjectAccessorCache.
 */
namespace WelmeLio.Core.Text.Serialisation.Accessor.Interface
{
    public interface IAccessor
    {
        ObjectAccessorCache Cache {get;}
    }
}
