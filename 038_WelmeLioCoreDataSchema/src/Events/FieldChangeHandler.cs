/*
 * Signature for subscribers told that a field was added, changed or removed.
 */
namespace WelmeLio.Core.Data.Schema.Events
{
    public delegate void FieldChangeHandler(object sender, FieldChangeArgs e);
}
