using WelmeLio.Core.Collections.Interfaces;

namespace LicenseTool.ViewModel.Interface
{
    /// <summary>
    /// The content shown for the selected node of a licence tree.
    /// </summary>
    public interface ILicenseItem : INamedItem
    {
    }
}
