/*
 * Builds the colours for grid highlights. CreateSchema starts from built-in colours and lets the
 * application's resources replace each one.
 */
using System.Windows;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Extensions;

namespace DataApp.Shared.WPFGUI.AppearanceManagement.Model
{
    /// <summary>
    /// Colours the data grids use to mark multi-line text and view headers; the application
    /// resources can override each default.
    /// </summary>
    public class GridSchemeHighlight
    {
        /// <summary>
        /// Set only inside CreateSchema and exposed read-only afterwards.
        /// </summary>
        private Color _multilineTextColor;
        private Color _viewHeaderColor;

        public static GridSchemeHighlight CreateSchema()
        {
            var result = new GridSchemeHighlight
            {
                _multilineTextColor = Colors.SteelBlue,
                _viewHeaderColor = Colors.DarkSlateBlue
            };

            var sourceApp = Application.Current;
            // The built-in colour is passed as the fallback, so a missing resource keeps it.
            result._multilineTextColor = ResourceHelper.GetTypedResource(sourceApp, "DataGear.Preview.Colors.Text.Multiline", result._multilineTextColor);
            result._viewHeaderColor = ResourceHelper.GetTypedResource(sourceApp, "DataGear.Preview.Colors.Header.View", result._viewHeaderColor);

            return result;
        }

        public Color MultilineTextColor => _multilineTextColor;

        public Color ViewHeaderColor => _viewHeaderColor;
    }
}
