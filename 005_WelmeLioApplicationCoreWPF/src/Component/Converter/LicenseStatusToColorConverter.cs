using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace WelmeLio.ApplicationCore.WPF.Component.Converter
{

  /// <summary>
  /// Maps a license status to a brush, sharing resource keys with the execution token converter.
  /// </summary>
  public class LicenseStatusToColorConverter : IValueConverter
  {
    /// <summary>
    /// base color
    /// </summary>
    private Boolean _backgroundColor;

    /// <summary>
    /// public constructor
    /// </summary>
    public LicenseStatusToColorConverter() : base()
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
    ///   converts the license status into a brush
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
      if (value is LicenseStatus)
      {
        // Create a temp value for convert type
        LicenseStatus source = (LicenseStatus)value;
        // set base resource
        String lookUpString = "VALMEMEX.Core.Colors.LicenseState";
        // load resource status
        switch (source)
        {
          case LicenseStatus.SignedValid:
            lookUpString += ".Valid";
            break;
          case LicenseStatus.SignedInvalid:
          case LicenseStatus.SignedBadComputerID:
            lookUpString += ".Invalid";
            break;
          case LicenseStatus.BadSignature:
          case LicenseStatus.Unsigned:
            lookUpString += ".Bad";
            break;
          // An unknown status still gets a part suffix, giving a key without a state segment.
          default:
            Debug.Fail("Unknown status in convertor");
            break;
        }
        // load resouce brush
        if (_backgroundColor)
        {
          lookUpString += ".Background";
        }
        else
        {
          lookUpString += ".Border";
        }
        // check for color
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
