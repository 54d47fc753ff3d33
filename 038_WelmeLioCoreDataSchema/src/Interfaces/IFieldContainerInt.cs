/*
 * Internal hook telling a container that a field was added, changed or removed.
 */
using WelmeLio.Core.Data.Schema.Events;
using WelmeLio.Core.Data.Schema.Structure;

namespace WelmeLio.Core.Data.Schema.Interfaces
{
    internal interface IFieldContainerInt
    {
        void OnFieldChanged(FieldChangeArgs.Action added, Field fldNew);
    }
}
