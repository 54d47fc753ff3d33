namespace LicenseTool.ViewModel.Interface
{
    /// <summary>
    /// A panel the main window can show; the panel type picks its title and image.
    /// </summary>
    public interface ILicensePanel
    {
    }
}
