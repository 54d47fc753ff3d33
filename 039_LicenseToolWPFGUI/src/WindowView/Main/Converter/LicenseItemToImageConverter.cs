/*
 * Picks the icon for a node in the license tree from the type of the node's model. Machine,
 * product, license and token references each map to their own image resource key. The converter is
 * one-way, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using LicenceTool.Engine.Model;
using WelmeLio.Core.Collections;
using WelmeLio.Core.MVVM.ViewModelTree.Interface;

namespace LicenseTool.WPFGUI.WindowView.Main.Converter
{
  [ValueConversion( typeof( LicenseItemEntity ), typeof( string ) )]
  public class LicenseItemToImageConverter : IValueConverter
  {
    /// <summary>
    /// Shared by all instances and filled once by the static constructor, so Convert only does
    /// lookups.
    /// </summary>
    private static readonly TypeToValueMappper<string> s_typeToImage = new TypeToValueMappper<string>();

    static LicenseItemToImageConverter()
    {
      s_typeToImage.Add<MachineRefEntity>( "computer-desktop-small" );
      s_typeToImage.Add<ProductRefEntity>( "application-info-filled-small" );
      s_typeToImage.Add<LicenseRefEntity>( "certificate-license-small" );
      s_typeToImage.Add<TokenRefEntity>( "certificate-license-ok-small" );
    }

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      IBoundTreeNode boundTreeNode = value as IBoundTreeNode;

      // A value that is not an IBoundTreeNode reaches Resolve as a null model. FindResource throws
      // if no resource has the resolved key, and the cast requires that resource to be an
      // ImageSource.
      return (ImageSource)Application.Current.FindResource( s_typeToImage.Resolve( boundTreeNode?.Model, "folder-open-filled-small" ) );
    }

    /// <summary>
    ///   As this is a OneWay converter this is unsupported.
    /// </summary>
    /// <param name = "value" ></param>
    /// <param name = "targetType" ></param>
    /// <param name = "parameter" ></param>
    /// <param name = "culture" ></param>
    /// <returns ></returns>
    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      throw new NotSupportedException();
    }
  }
}
