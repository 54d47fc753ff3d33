/*
 * Four change kinds; the default value is Load (0), not None (3).
 */
namespace WelmeLio.Core.Data.Model.Common
{
    public enum DeltaChange
    {
        Load,
        Update,
        Clear,
        None
    }
}
