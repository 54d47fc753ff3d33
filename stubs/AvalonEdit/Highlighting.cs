// Stands in for AvalonEdit (NuGet, not served here): highlighting definitions and brushes, members the code calls only.
using System.Collections.Generic;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public abstract class HighlightingBrush
    {
        public abstract Color? GetColor(ITextRunConstructionContext context);
    }

    public sealed class SimpleHighlightingBrush : HighlightingBrush
    {
        private readonly Color _color;

        public SimpleHighlightingBrush(Color color)
        {
            _color = color;
        }

        public override Color? GetColor(ITextRunConstructionContext context) => _color;
    }

    public class HighlightingColor
    {
        public HighlightingBrush Foreground { get; set; }
        public HighlightingBrush Background { get; set; }
    }

    public interface IHighlightingDefinition
    {
        IEnumerable<HighlightingColor> NamedHighlightingColors { get; }
    }
}
