/*
 * Abstract base for the panel view models, giving each a resource service and a page container
 * that are looked up on first access and cached. The resource service comes from the application's
 * service locator, and the page container from the nearest parent of that type.
 */
using DataCompare.WPFGUI.Contract;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.EntityRelationship.Helper;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Shared
{
    public abstract class BasePanelSuperModel : BaseComponentViewModel, ISuperPanel
    {
        private IDataCompareResourceService _resourceService;
        private IPageContainer _pageContainer;
        public BasePanelSuperModel(IViewModel modelZone)
            : base(modelZone)
        {
            EnvironmentHelper.InDesignMode();
        }

        protected override void DisposeObject()
        {
            EnvironmentHelper.InDesignMode();
            base.DisposeObject();
        }

        public IDataCompareResourceService ResourceService
        {
            get
            {
                // The field is checked for null, so a lookup that returned null is tried again on
                // the next access.
                if (_resourceService == null)
                {
                    _resourceService = ApplicationInstance.Current.Services.Locate<IDataCompareResourceService>();
                }
                return _resourceService;
            }
        }

        public IPageContainer PageContainer
        {
            get
            {
                if (_pageContainer == null)
                {
                    // Found through the parent chain; as with the resource service, a null result
                    // is not cached and is looked up again next time.
                    _pageContainer = this.FindParent<IPageContainer>();
                }
                return _pageContainer;
            }
        }
    }
}
