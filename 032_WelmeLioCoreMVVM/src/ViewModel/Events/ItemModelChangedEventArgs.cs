/*
 * Immutable event data pairing an item view model with its index, both set once in the
 * constructor.
 */
using System;

namespace WelmeLio.Core.MVVM.ViewModel.Events
{
    public class ItemModelChangedEventArgs<TModel, TViewModel>
    {
        #region Private Members

        private readonly TViewModel _viewModel;
        private readonly int _intIndex;

        #endregion

        #region Properties

        public ItemModelChangedEventArgs(TViewModel viewModel, int intIndex)
        {
            _viewModel = viewModel;
            _intIndex = intIndex;
        }

        public TViewModel Item => _viewModel;

        public int Index => _intIndex;

        #endregion
    }
}
