/*
 * Picks the icon for a license panel from the panel's own type. The instruction, local and stored
 * panel models each map to an image resource key, and a folder icon key is passed to the lookup as
 * the fallback. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using LicenceTool.Engine.Model;
using LicenseTool.ViewModel.Interface;
using LicenseTool.ViewModel.WindowModel.Main.Panel;
using WelmeLio.Core.Collections;
using WelmeLio.Core.MVVM.ViewModelTree.Interface;

namespace LicenseTool.WPFGUI.WindowView.Main.Converter
{
  [ValueConversion( typeof( LicenseItemEntity ), typeof( string ) )]
  public class LicensePanelToImageConverter : IValueConverter
  {
    private static readonly TypeToValueMappper<string> s_typeToImage = new TypeToValueMappper<string>();

    static LicensePanelToImageConverter()
    {
      s_typeToImage.Add<PanelInstructionModel>( "button-info-small" );
      s_typeToImage.Add<PanelLocalModel>( "computer-desktop-small" );
      s_typeToImage.Add<PanelStoredModel>( "server-database-filled-small" );
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The panel object itself is looked up, not a model wrapped in a tree node. Any other value
      // reaches Resolve as null.
      ILicensePanel licensePanel = value as ILicensePanel;

      // The cast requires the resource to be an ImageSource, and FindResource throws when the key
      // is missing.
      return (ImageSource)Application.Current.FindResource(s_typeToImage.Resolve(licensePanel, "folder-open-filled-small"));
    }

    /// <summary>
    /// As this is a OneWay converter this is unsupported.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
