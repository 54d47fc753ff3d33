/*
 * Common base for the activity panels of a compare page. It registers with the page's scoped
 * mediator and turns document, selection and action-execution messages into virtual hooks,
 * ignoring any message whose sender is not the owning page. It also runs a 250 ms dispatcher timer
 * tied to IsActive. Setting IsActive to true calls OnActivated and then starts the timer; setting
 * it to false stops the timer before OnDeActivated. Derived panels supply the title, type, close
 * visibility and two commands, and override only the hooks they need.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using DataCompare.Engine.Actions.Interface;
using DataCompare.WPFGUI.Messages;
using DataCompare.WPFGUI.Messages.Constant;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.Shared
{
    /// <summary>
    /// Base of the panels below the documents of a compare page. It follows the page's current
    /// document, selection and running commands, and calls PeriodCallback on a timer while active
    /// until it returns false.
    /// </summary>
    public abstract class BasePanelActivityModel : BaseComponentViewModel, IActivityPanel
    {
        private readonly IPageCompare _documentPage;
        /// <summary>
        /// Created in the constructor but started only through IsActive; DisposeObject stops it and
        /// unhooks Tick.
        /// </summary>
        private readonly DispatcherTimer _timerPeriod;
        private bool _isActive;

        protected BasePanelActivityModel(IPageCompare documentPage)
            : base(documentPage)
        {
            _documentPage = documentPage;

            // If ScopedMediator is null, nothing is registered and the document, selection and
            // action hooks are never called.
            ScopedMediator?.Register<MsgDocumentChange>(this, DocumentChange_Handler);
            ScopedMediator?.Register<MsgSelectionChange>(this, SelectionChange_Handler);
            ScopedMediator?.Register<MsgActionExecution>(this, ActionExecution_Handler);

            // Interval between PeriodCallback calls; a DispatcherTimer raises Tick on the
            // dispatcher of the thread that created it.
            _timerPeriod = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            _timerPeriod.Tick += TimerPeriod_Tick;
        }

        protected override void DisposeObject()
        {
            // Stopping first means no further Tick reaches the panel while and after it is
            // disposed.
            _timerPeriod.Stop();
            _timerPeriod.Tick -= TimerPeriod_Tick;
            base.DisposeObject();
        }

        public IPageCompare DocumentPage => _documentPage;

        /// <summary>
        /// The document panel the page currently works on.
        /// </summary>
        public IDocumentPanelData DocumentPanel => _documentPage?.DocumentCurrent;

        public View DataView => DocumentPanel?.DocumentView?.DataView;

        public abstract bool ShowClose { get; }

        public abstract string Title { get; }

        public abstract ActivityPanelType PanelType { get; }

        public virtual int MinuminHeight => 100;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                // The hooks run only when the value really changes, so setting true twice neither
                // repeats OnActivated nor restarts the timer.
                if (SetAndNotify(ref _isActive, value))
                {
                    if (_isActive)
                    {
                        OnActivated();
                        // The timer starts after OnActivated, so a panel's setup is done before
                        // its first PeriodCallback.
                        _timerPeriod.Start();
                    }
                    else
                    {
                        // Stopped before OnDeActivated, so no PeriodCallback follows the panel's
                        // teardown.
                        _timerPeriod.Stop();
                        OnDeActivated();
                    }
                }
            }
        }

        public abstract ICommand CommandUpdateAll { get; }

        public abstract ICommand CommandRefresh { get; }

        public virtual void SaveState()
        {
        }

        public virtual void LoadState()
        {
        }

        /// <summary>
        /// Called on the timer while the panel is active; returning false stops the timer.
        /// </summary>
        protected virtual bool PeriodCallback() => false;

        protected virtual void OnDocumentChanging()
        {
        }

        protected virtual void OnDocumentChanged()
        {
        }

        protected virtual void OnDocumentLoaded()
        {
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeActivated()
        {
        }

        protected virtual void OnAsyncAction(ICommandAction commandAction, ExecutionType execution)
        {
        }

        protected virtual void SelectionChanged()
        {
        }

        private void TimerPeriod_Tick(object sender, EventArgs e)
        {
            // With the default PeriodCallback returning false, the timer stops after its first
            // tick, about 250 ms after activation; a later reactivation starts it again.
            if (!PeriodCallback())
                _timerPeriod.Stop();
        }

        private bool DocumentChange_Handler(object sender, MsgDocumentChange message)
        {
            // Compared by reference to the owning page, so messages from other pages on the same
            // mediator are dropped.
            if (sender != DocumentPage)
                return false;

            // Change kinds other than Changing, Changed and Loaded reach no hook.
            switch (message.Change)
            {
                case ChangeType.Changing:
                    OnDocumentChanging();
                    break;
                case ChangeType.Changed:
                    OnDocumentChanged();
                    break;
                case ChangeType.Loaded:
                    OnDocumentLoaded();
                    break;
            }

            return false;
        }

        private bool SelectionChange_Handler(object sender, MsgSelectionChange message)
        {
            // Only Changed selection messages reach SelectionChanged; every other change kind is
            // ignored.
            if (sender != DocumentPage || message.Change != ChangeType.Changed)
                return false;

            SelectionChanged();
            return false;
        }

        private bool ActionExecution_Handler(object sender, MsgActionExecution message)
        {
            if (sender != DocumentPage)
                return false;

            // Every execution message from the owning page is forwarded, whatever its
            // ExecutionType; derived panels filter it themselves.
            OnAsyncAction(message.CommandAction, message.Execution);
            return false;
        }
    }
}
