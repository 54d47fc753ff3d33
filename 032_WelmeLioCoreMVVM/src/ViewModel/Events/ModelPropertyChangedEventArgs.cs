/*
 * Immutable event data pairing a model with its changed property name;
 * BoundCollection.OnModelPropertyChanged builds one per ModelPropertyChanged event.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Events
{
    public class ModelPropertyChangedEventArgs<TModel>
    {
        #region Private Members

        private readonly TModel _tModel;
        private readonly string _propertyName;

        #endregion

        #region Properties

        public ModelPropertyChangedEventArgs(TModel tModel, string propertyName)
        {
            _tModel = tModel;
            _propertyName = propertyName;
        }

        public TModel Model => _tModel;

        public string PropertyName => _propertyName;

        #endregion
    }
}
