/*
 * Themes an AvalonEdit editor. ApplyTheme sets its text, background, link and non-printable
 * brushes from the given colors, and in dark mode passes its syntax-highlighting definition
 * through InvertHighlightColors. That method rewrites the definition's named colors with InvertL.
 * A weak table records which definitions have been rewritten, so theming many editors or
 * re-theming one touches each definition once.
 */
using ICSharpCode.AvalonEdit.Highlighting;
using System.Runtime.CompilerServices;
using WelmeLio.Core.WPFGUI.Theming.ColorScheme.Macro;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.Controls.Helper
{
    public static class ThemeHelper
    {
        /// <summary>
        /// Keys are held weakly, so an entry lasts only as long as its definition and the table
        /// never keeps one alive. The stored object is only a marker.
        /// </summary>
        private static readonly ConditionalWeakTable<IHighlightingDefinition, object> _invertedDefinitions =
            new ConditionalWeakTable<IHighlightingDefinition, object>();
        public static ICSharpCode.AvalonEdit.TextEditor ApplyTheme(this ICSharpCode.AvalonEdit.TextEditor textEditor,
            bool darkMode, Color colorBackground, Color colorForeground,
            Color colorForegroundDim)
        {
            textEditor.Foreground = new SolidColorBrush(colorForeground);
            textEditor.Background = new SolidColorBrush(colorBackground);
            textEditor.TextArea.TextView.LinkTextForegroundBrush = new SolidColorBrush(colorForeground);
            textEditor.TextArea.TextView.LinkTextBackgroundBrush = new SolidColorBrush(Colors.Transparent);

            textEditor.TextArea.TextView.NonPrintableCharacterBrush = new SolidColorBrush(colorForegroundDim);
            if (darkMode)
            {
                // The definition's colors are changed in place. Any other editor using the same
                // definition is affected; a definition already inverted here is not inverted again.
                IHighlightingDefinition definition = textEditor.SyntaxHighlighting;
                object existing;
                if (definition != null && !_invertedDefinitions.TryGetValue(definition, out existing))
                {
                    // The marker is recorded before the rewrite. Add throws on an existing key,
                    // but the TryGetValue check above rules that out.
                    _invertedDefinitions.Add(definition, new object());
                    definition.InvertHighlightColors();
                }
            }
            return textEditor;
        }

        /// <summary>
        /// Mutates the named colors in place and returns the same instance. Null input returns
        /// null, and only NamedHighlightingColors are visited.
        /// </summary>
        public static IHighlightingDefinition InvertHighlightColors(this IHighlightingDefinition highlighting)
        {
            if (highlighting == null)
            {
                return null;
            }
            Color? color;
            Color c;
            foreach (HighlightingColor hl in highlighting.NamedHighlightingColors)
            {
                // GetColor is called with a null context. A missing brush, or one yielding no
                // color, leaves that side of the entry unchanged.
                color = hl.Foreground?.GetColor(null);
                if (color.HasValue)
                {
                    c = color.Value.InvertL();
                    hl.Foreground = new SimpleHighlightingBrush(c);
                }
                color = hl.Background?.GetColor(null);
                if (color.HasValue)
                {
                    c = color.Value.InvertL();
                    hl.Background = new SimpleHighlightingBrush(c);
                }

            }
            return highlighting;
        }
    }
}
