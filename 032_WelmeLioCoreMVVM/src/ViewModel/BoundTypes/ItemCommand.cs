using System.Windows.Input;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypes
    {
    /// <summary>
    /// Encapsulates a command for the MVVM ItemCommand class. The idea being to provide an ICommand handler
    /// to run the command for it.
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    public class ItemCommand<TModel> : ItemList<TModel>
        {
        /// <summary>
        /// Every setter raises a change notice through SetAndNotify so bound controls refresh.
        /// </summary>
        private bool    _bIsStatic;
        private string  _strShortName;
        private string  _strName;
        private ICommand _command;
        private string  _strParameter;
        private bool    _bIsSeparator;

        public ItemCommand(TModel tModel)
            : base(tModel)
            {
            }

        /// <summary>
        /// Determines if the name/text is fixed or not.
        /// </summary>
        public bool IsStatic
            {
            get { return _bIsStatic; }
            set { SetAndNotify(ref _bIsStatic, value, nameof(IsStatic)); }
            }

        /// <summary>
        /// Display name/text, often for buttons or for large displays.
        /// </summary>
        public string ShortName
            {
            get { return _strShortName; }
            set { SetAndNotify(ref _strShortName, value, nameof(ShortName)); }
            }

        /// <summary>
        /// Full name/text, often for labels or gallery-style displays.
        /// </summary>
        public string Name
            {
            get { return _strName; }
            set { SetAndNotify(ref _strName, value, nameof(Name)); }
            }
        
        /// <summary>
        /// Command to execute when item is selected.
        /// </summary>
        public ICommand Command
            {
            get { return _command; }
            set { SetAndNotify(ref _command, value, nameof(Command)); }
            }
        
        /// <summary>
        /// Parameter to pass to the command when activating it.
        /// </summary>
        public string Parameter
            {
            get { return _strParameter; }
            // Passed as a string; the command must parse any other type itself.
            set { SetAndNotify(ref _strParameter, value, nameof(Parameter)); }
            }
        
        /// <summary>
        /// Determines if item should be a separator column.
        /// </summary>
        public bool IsSeparator
            {
            get { return _bIsSeparator; }
            set { SetAndNotify(ref _bIsSeparator, value, nameof(IsSeparator)); }
            }
        }
    }
