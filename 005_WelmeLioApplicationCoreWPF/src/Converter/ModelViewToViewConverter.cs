/*
 * A one-way binding converter that turns a view model into the view the view manager service
 * creates for it. When the value is null, or the service produces no view, the converter falls
 * back to an instance of DefaultView if one is set, and otherwise returns null.
 */
using WelmeLio.Core.MVVM.EntityRelationship.Service;
using WelmeLio.Core.Architecture.EntityRelationship;
using System;
using System.Windows;
using System.Windows.Data;

namespace WelmeLio.ApplicationCore.WPF.Converter
{
    [ValueConversion(typeof(object), typeof(FrameworkElement))]
    public class ModelViewToViewConverter : IValueConverter
    {
        private IViewManagerService _viewManager;
        private Type _typeDefault;

        public ModelViewToViewConverter()
        {
        }

        public Type DefaultView 
        { 
            // The fallback view type must have a public parameterless constructor and derive from
            // FrameworkElement, or the fallback yields null.
            get => _typeDefault;
            set => _typeDefault = value;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FrameworkElement feView = null;
            if (value != null)
            {
                // A null value skips the service and goes straight to the fallback below.
                feView = ViewManager.CreateViewForModel<FrameworkElement>(value);
            }

            if(feView == null && _typeDefault != null)
            {
                // Each conversion creates a new fallback instance. The 'as' cast turns a
                // non-FrameworkElement type into null.
                feView = Activator.CreateInstance(_typeDefault) as FrameworkElement;
            }

            return feView;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning null makes the converter usable only for one-way bindings.
            return null;
        }

        private IViewManagerService ViewManager
        {
            get
            {
                if(_viewManager == null)
                {
                    // Located on first use and cached per converter instance.
                    this._viewManager = ApplicationInstance.Current.Services.Locate<IViewManagerService>();
                }

                return this._viewManager;
            }
        }
    }
}
