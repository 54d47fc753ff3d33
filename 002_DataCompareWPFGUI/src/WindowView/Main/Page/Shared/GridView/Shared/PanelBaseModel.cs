/*
 * Abstract base for a panel of a compare page. It keeps the owning page, exposes that page's
 * container, and leaves title, name, lock state and panel type to subclasses. On construction it
 * subscribes to action-execution messages on the scoped mediator. Messages sent by its own page
 * turn async start and completion into OnAsyncAction(true) and OnAsyncAction(false), which
 * subclasses may override. The shared resource service is located on first use and then cached.
 */
using DataCompare.WPFGUI.Contract;
using DataCompare.WPFGUI.Messages;
using DataCompare.WPFGUI.Messages.Constant;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Constant;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView.Shared
{
    /// <summary>
    /// Base class for all views
    /// </summary>
    public abstract class PanelBaseModel : BaseComponentViewModel, IDocumentPanel
    {
        #region Fields

        /// <summary>
        /// Filled in the first time SharedResource returns a non-null service.
        /// </summary>
        IDataCompareResourceService _sharedResource;
        private readonly IPageCompare _documentPage;
        #endregion // Fields

        #region Constructor
        public PanelBaseModel(IPageCompare document)
            : base(document)
        {
            _documentPage = document;

            // With a null ScopedMediator no handler is registered, and this class then never calls
            // OnAsyncAction.
            ScopedMediator?.Register<MsgActionExecution>(this, ActionExecution_Handler);
        }
        #endregion // Constructor


        #region Protected

        #region DisposeObject

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
        #endregion // DisposeObject

        #region SharedResource

        /// <summary>
        /// Only a non-null result is cached, so the lookup repeats on every access while it returns
        /// null.
        /// </summary>
        protected IDataCompareResourceService SharedResource => _sharedResource ?? (_sharedResource = ApplicationInstance.Current.Services.Locate<IDataCompareResourceService>());
        #endregion // SharedResource
        #endregion // Protected

        #region Public

        #region DocumentPage

        /// <summary>
        /// Null when no page was given.
        /// </summary>
        public IPageContainer PageContainer => _documentPage?.PageContainer;
        public IPageCompare DocumentPage => _documentPage;
        #endregion // DocumentPage

        #region Title

        public abstract string Title { get; }
        #endregion // Title

        #region TitleExpanded

        public abstract string TitleExpanded { get; }
        #endregion // TitleExpanded

        #region Name

        public abstract string Name { get; }
        #endregion // Name


        #region DocumentLocked

        public abstract bool DocumentLocked { get; }
        #endregion // DocumentLocked

        #region ViewType

        public abstract DocumentPanelType ViewType { get; }
        #endregion // ViewType


        #region PageActivated

        public virtual void PageActivated()
        {
        }
        #endregion // PageActivated


        #region OnAsyncAction

        protected virtual void OnAsyncAction(bool active)
        {
        }
        #endregion // OnAsyncAction
        #endregion // Public

        #region Messages

        #region ActionExecution_Handler

        private bool ActionExecution_Handler(object sender, MsgActionExecution message)
        {
            // Messages from any other sender return false. Matching ones return true even when the
            // execution type is neither start nor complete.
            if (sender != DocumentPage)
            {
                return false;
            }

            switch (message.Execution)
            {
                case ExecutionType.AsyncStart:
                    OnAsyncAction(true);
                    break;
                case ExecutionType.AsyncComplete:
                    OnAsyncAction(false);
                    break;
            }

            return true;
        }
        #endregion // ActionExecution_Handler
        #endregion // Messages
    }
}
