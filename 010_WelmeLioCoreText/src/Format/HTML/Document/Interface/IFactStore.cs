using WelmeLio.Core.Text.Format.HTML.Meta.Attatched;

namespace WelmeLio.Core.Text.Format.HTML.Document.Interface
{
    /// <summary>
    /// Gives internal access to an object's attached fact data.
    /// </summary>
    internal interface IFactStore
    {
        FactStore MetaData { get; }
    }
}
