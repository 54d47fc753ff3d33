using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
    /// <summary>
    /// Base for the view models of panels, pages and banners inside a window.
    /// </summary>
    public abstract class BaseComponentViewModel : BaseCoreViewModel
    {
        protected BaseComponentViewModel()
        {
        }

        protected BaseComponentViewModel(ZoneBase zone) : base(zone)
        {
        }
    }
}
