/*
 * Describes what a model registry reports when its contents change: the kind of change and the
 * affected view model. The handler also receives the registry itself as sender.
 */
using WelmeLio.Core.Architecture.ZoneManager.Resources;

namespace WelmeLio.Core.Architecture.ZoneManager.Events
{
    public enum StateChange
    {
        Added,
        Removeing,
        Removed
    }

    public class RegistryChangedEventEventArgs
    {
        private readonly StateChange _stateChange;
        private readonly object _viewModel;

        public RegistryChangedEventEventArgs(object viewModel, StateChange stateChange)
        {
            _viewModel = viewModel;
            _stateChange = stateChange;
        }

        public StateChange Change
        {
            get
            {
                return _stateChange;
            }
        }

        public object ViewModel
        {
            get
            {
                return _viewModel;
            }
        }
    }

    /// <summary>
    /// The registry passes itself as sender, so one handler can serve several registries.
    /// </summary>
    public delegate void RegistryChangedEventDelegate(ModelRegistery sender, RegistryChangedEventEventArgs args);


}
