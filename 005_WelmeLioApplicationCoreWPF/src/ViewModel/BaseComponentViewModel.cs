using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Architecture.ZoneManager.Resources;
using WelmeLio.Core.MVVM.EntityRelationship.Helper;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
    /// <summary>
    /// Base for the view models of panels, pages and banners inside a window. A model lives either
    /// in a zone, or under a parent model whose window mediator it shares.
    /// </summary>
    public abstract class BaseComponentViewModel : BaseCoreViewModel, IViewModel
    {
        private IViewModel _parentViewModel;

        protected BaseComponentViewModel()
        {
        }

        protected BaseComponentViewModel(ZoneBase zone) : base(zone)
        {
        }

        protected BaseComponentViewModel(IViewModel parentViewModel)
        {
            _parentViewModel = parentViewModel;
        }

        /// <summary>
        /// Leaves the window mediator before the parent link is dropped.
        /// </summary>
        protected override void DisposeObject()
        {
            ScopedMediator?.UnRegister(this);
            base.DisposeObject();
            _parentViewModel = null;
        }

        public IViewModel ParentViewModel => _parentViewModel;

        /// <summary>
        /// The mediator of the window model above this one; null without one.
        /// </summary>
        protected ModelMediator ScopedMediator => ModelHelper.FindParent<IViewModelMain>(this)?.Mediator;
    }
}
