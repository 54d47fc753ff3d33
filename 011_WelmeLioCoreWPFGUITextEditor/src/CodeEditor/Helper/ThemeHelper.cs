/*
 * Takes colours from the application's visual service and applies them to AvalonEdit editors and
 * to grid colour schemes. ApplyCurrentTheme and CreateCurrentGridScheme both look up the colour
 * supplier, fill any missing colour with a fixed fallback, and then hand the colours to ApplyTheme
 * or SchemaFactory. In dark mode, ApplyTheme inverts the editor's syntax highlighting definition
 * at most once. It records each inverted definition in a static weak table that all editors share.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using System.Runtime.CompilerServices;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme.Macro;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro;
using WelmeLio.Core.WPFGUI.Theming.Interface;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Helper
{
    public static class ThemeHelper
    {
        /// <summary>
        /// Holds the definitions whose colours were already inverted. Only the presence of a key
        /// matters; the stored value is never read. The table does not keep a definition alive, so
        /// its entry goes away with it.
        /// </summary>
        private static readonly ConditionalWeakTable<IHighlightingDefinition, object> _invertedDefinitions =
            new ConditionalWeakTable<IHighlightingDefinition, object>();
        public static ICSharpCode.AvalonEdit.TextEditor ApplyCurrentTheme(this ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            // With no supplier the editor keeps its current brushes and is returned unchanged.
            IThemeColorSupplier? supplier = CurrentSupplier();
            if (supplier == null)
                return textEditor;

            // A colour the supplier cannot provide falls back to white for the background, black
            // for the foreground and gray for dimmed parts.
            return textEditor.ApplyTheme(supplier.DarkMode,
                supplier.GetThemeColor("Background") ?? Colors.White,
                supplier.GetThemeColor("Foreground") ?? Colors.Black,
                supplier.GetThemeColor("Gray.S05") ?? Colors.Gray);
        }

        public static GridScheme CreateCurrentGridScheme()
        {
            IThemeColorSupplier? supplier = CurrentSupplier();
            if (supplier == null)
                return SchemaFactory.CreateDefaultLight();

            return new SchemaFactory
            {
                DarkMode = supplier.DarkMode,
                ColorBack = supplier.GetThemeColor("Background") ?? Colors.White,
                ColorFore = supplier.GetThemeColor("Foreground") ?? Colors.Black,
                ColorAccent = supplier.GetThemeColor("AccentBase") ?? Colors.DarkCyan,
                ColorTypeHint = Colors.Transparent
            }.CreateScheme();
        }

        /// <summary>
        /// Line numbers and non-printable characters share the dimmed colour, and links use the
        /// normal foreground on a transparent background. The same editor is returned so calls can
        /// be chained.
        /// </summary>
        public static ICSharpCode.AvalonEdit.TextEditor ApplyTheme(this ICSharpCode.AvalonEdit.TextEditor textEditor, bool darkMode, Color colorBackground, Color colorForeground, Color colorForegroundDim)
        {
            textEditor.Foreground = new SolidColorBrush(colorForeground);
            textEditor.Background = new SolidColorBrush(colorBackground);
            textEditor.LineNumbersForeground = new SolidColorBrush(colorForegroundDim);
            textEditor.TextArea.TextView.LinkTextForegroundBrush = new SolidColorBrush(colorForeground);
            textEditor.TextArea.TextView.LinkTextBackgroundBrush = new SolidColorBrush(Colors.Transparent);
            textEditor.TextArea.TextView.NonPrintableCharacterBrush = new SolidColorBrush(colorForegroundDim);

            // The colours of the shared highlighting definition are changed in place, so every
            // editor using that definition sees the change; each definition is inverted only once.
            // With no definition set, nothing is done.
            var highlighting = textEditor.SyntaxHighlighting;
            if (darkMode && highlighting != null && !_invertedDefinitions.TryGetValue(highlighting, out _))
            {
                // The definition is recorded before its colours change, so another editor applying
                // the theme finds it already marked.
                _invertedDefinitions.Add(highlighting, new object());
                highlighting.InvertHighlightColors();
            }
            return textEditor;
        }

        /// <summary>
        /// Rewrites each named colour in place, giving its foreground and background new
        /// SimpleHighlightingBrush instances that hold the InvertL result of the old colour. A
        /// brush that yields no colour from GetColor with a null context is kept as it is. Returns
        /// the same definition, or null for null input.
        /// </summary>
        public static IHighlightingDefinition? InvertHighlightColors(this IHighlightingDefinition highlighting)
        {
            if (highlighting == null)
                return null;

            foreach (HighlightingColor color in highlighting.NamedHighlightingColors)
            {
                var colorValue = color.Foreground?.GetColor(null);
                if (colorValue != null)
                {
                    var inverted = colorValue.Value.InvertL();
                    color.Foreground = new SimpleHighlightingBrush(inverted);
                }

                colorValue = color.Background?.GetColor(null);
                if (colorValue != null)
                {
                    var inverted = colorValue.Value.InvertL();
                    color.Background = new SimpleHighlightingBrush(inverted);
                }
            }

            return highlighting;
        }


        /// <summary>
        /// Yields null when TryLocate gives null or gives a service that does not implement
        /// IThemeColorSupplier.
        /// </summary>
        private static IThemeColorSupplier? CurrentSupplier()
        {
            return ApplicationInstance.Current.Services.TryLocate<IAppVisualService>()
                as IThemeColorSupplier;
        }
    }
}
