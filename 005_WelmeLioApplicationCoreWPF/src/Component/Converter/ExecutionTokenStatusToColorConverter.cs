using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace WelmeLio.ApplicationCore.WPF.Component.Converter
{

  /// <summary>
  /// Maps an execution token status to a brush taken from an application Color resource.
  /// </summary>
  public class ExecutionTokenStatusToColorConverter : IValueConverter
  {
    /// <summary>
    /// base color
    /// </summary>
    private Boolean _backgroundColor;

    /// <summary>
    /// public constructor
    /// </summary>

    public ExecutionTokenStatusToColorConverter() : base()
    {
    }
    /// <summary>
    ///   the converter type default is BorderBrush
    /// </summary>
    public Boolean Background
    {
      get
      {
        return _backgroundColor;
      }
      set
      {
        _backgroundColor = value;
      }
    }
    /// <summary>
    ///   converts the execution token status into a brush
    /// </summary>
    public object Convert(Object value
        , Type targetType
        , Object parameter
        , System.Globalization.CultureInfo culture
      )
    {
      // return
      Brush returnBrush = null;
      // Check that we have a status to convert
      if (value is ExecutionTokenStatus)
      {
        // Create a temp value for convert type
        ExecutionTokenStatus source = (ExecutionTokenStatus)value;
        // set base resource
        String lookUpString = "VALMEMEX.Core.Colors.LicenseState";
        // load status
        switch (source)
        {
          case ExecutionTokenStatus.SignedValid:
            lookUpString += ".Valid";
            break;
          case ExecutionTokenStatus.SignedInvalid:
          case ExecutionTokenStatus.SignedBadComputerID:
            lookUpString += ".Invalid";
            break;
          case ExecutionTokenStatus.BadSignature:
          case ExecutionTokenStatus.Unsigned:
            lookUpString += ".Bad";
            break;
          // An unknown status still gets a part suffix, giving a key without a state segment.
          default:
            Debug.Fail("Unknown status in convertor");
            break;
        }
        // load type
        if (_backgroundColor)
        {
          lookUpString += ".Background";
        }
        else
        {
          lookUpString += ".Border";
        }
        // A missing key or a resource that is not a Color yields a null brush.
        var brushColor = Application.Current.TryFindResource(lookUpString) as Color?;
        if (brushColor != null)
        {
          returnBrush = new SolidColorBrush(brushColor.Value);
        }
      }
      return returnBrush;
    }

    /// <summary>
    /// One-way only; always returns null.
    /// </summary>
    public object ConvertBack(Object value
        , Type targetType
        , Object parameter
        , System.Globalization.CultureInfo culture
      )
    {
      // Can not convert back
      return null;
    }
  }
}
