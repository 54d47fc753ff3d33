/*
 * Adds index-based item reads to a container accessor; the container is passed in as an object.
 */
namespace WelmeLio.Core.Text.SerialObject.Accessor.Interface;

public interface IContainerAccessorList : IContainerAccessor, IAccessor
{
    object Item(object objContainer, int intIndex);
}
