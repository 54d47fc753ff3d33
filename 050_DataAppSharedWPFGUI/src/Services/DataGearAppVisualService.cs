using System.Windows.Media;
using DataApp.Shared.WPFGUI.AppearanceManagement.Model;
using WelmeLio.ApplicationCore.WPF.Services;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme.Macro;

namespace DataApp.Shared.WPFGUI.Services
{
    /// <summary>
    /// Shared base of the data products' visual services; each product reads its own theme
    /// settings in ApplyCurrentTheme.
    /// </summary>
    public abstract class DataGearAppVisualService : AppVisualService
    {
        private GridSchemeHighlight _schemeHighlight;

        /// <summary>
        /// The grid scheme of the current theme, set by ApplyCurrentTheme.
        /// </summary>
        public GridScheme Scheme { get; protected set; }

        /// <summary>
        /// The grid highlight colours, read from the application resources on first use.
        /// </summary>
        public GridSchemeHighlight SchemeHighlight => _schemeHighlight ?? (_schemeHighlight = GridSchemeHighlight.CreateSchema());

        /// <summary>
        /// A data grid colour scheme for the current light or dark mode and accent; typeHint tints
        /// the cells by their text type (Transparent for none).
        /// </summary>
        public GridScheme CreateColorSchema(Color typeHint)
        {
            var factory = new SchemaFactory
            {
                DarkMode = DarkMode,
                ColorBack = DarkMode ? Colors.Black : Colors.White,
                ColorFore = DarkMode ? Colors.White : Colors.Black,
                ColorAccent = GetThemeColor("Accent.S01") ?? Colors.DarkCyan,
                ColorTypeHint = typeHint
            };

            return factory.CreateScheme();
        }
    }
}
