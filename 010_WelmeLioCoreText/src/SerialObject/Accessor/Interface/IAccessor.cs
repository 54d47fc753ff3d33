/*
 * Exposes the ObjectAccessorCache tied to an accessor through one read-only property.
 */
namespace WelmeLio.Core.Text.SerialObject.Accessor.Interface;

public interface IAccessor
{
    ObjectAccessorCache Cache
    {
        get;
    }
}
