/*
 * Immutable event data naming a view model and the property that changed on it, both fixed at
 * construction.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Events
{
    public class ItemPropertyChangedEventArgs<TModel, TViewModel>
    {
        #region Private Members

        private readonly TViewModel _tModel;
        private readonly string _propertyName;

        #endregion

        #region Properties

        public ItemPropertyChangedEventArgs(TViewModel tModel, string propertyName)
        {
            _tModel = tModel;
            _propertyName = propertyName;
        }

        public TViewModel ViewModel => _tModel;

        public string PropertyName => _propertyName;

        #endregion
    }
}
