/*
 * Reports whether two bound values are equal. When the target is set to true, it writes the
 * remembered second value back to the first source.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Converters
{
  public class RowSelectorBooleanConverter : IMultiValueConverter
  {
    private object? _myValue;

    public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
    {
      object? checkValue = values[0];
      // Kept for ConvertBack, so a checked state can only be written back after Convert has run at
      // least once.
      _myValue = values[1];

      return Equals( checkValue, _myValue );
    }

    public object[] ConvertBack( object value, Type[] targetType, object parameter, CultureInfo culture )
    {
      if ( (bool)value )
      {
        return new object[] { _myValue!, Binding.DoNothing };
      }
      else
      {
        // Don't change the source
        return new object[] { Binding.DoNothing, Binding.DoNothing };
      }
    }
  }
}
