using DataApp.Shared.WPFGUI.Model;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataApp.Shared.WPFGUI.EditorCleanerGroup
{
    /// <summary>
    /// Shows an open cleaner read only. The viewer owns its handle: a replaced handle is disposed.
    /// </summary>
    public class ViewerCleanerModel : BaseViewModel
    {
        /// <summary>
        /// What the viewer shows: a cleaner's rules, or that there is no cleaner.
        /// </summary>
        public enum DisplayContent
        {
            NoCleaner,
            Cleaner
        }

        private OpenCleanerHandle _cleanerHandle;

        protected override void DisposeObject()
        {
            CleanerHandle = null;
            base.DisposeObject();
        }

        public OpenCleanerHandle CleanerHandle
        {
            get => _cleanerHandle;
            set
            {
                if (!Equals(_cleanerHandle, value))
                {
                    _cleanerHandle?.Dispose();
                    _cleanerHandle = value;
                    RefreshCleaner();
                }
            }
        }

        public bool HaveCleaner => _cleanerHandle?.DataCleaner != null;

        /// <summary>
        /// Shows the cleaner again, after it changed or was replaced.
        /// </summary>
        public void RefreshCleaner()
        {
            RaisePropertyChanged(nameof(CleanerHandle));
            RaisePropertyChanged(nameof(HaveCleaner));
        }
    }
}
