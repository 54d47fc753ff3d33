namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
    {
    /// <summary>
    ///     Interface for marking and handling the model-view items containing a model.
    ///     Designed to be used for binding between objects.
    /// </summary>
    /// <typeparam name="TModel">Model type to report on.</typeparam>
    public interface IModelViewItem<out TModel>
        {
        /// <summary>
        ///     Retrieves the model value.
        /// </summary>
        TModel Item { get; }
        }
    }
