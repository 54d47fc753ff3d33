/*
 * View model for the font picker. It keeps one mutable FontInfo as the current choice, starting as
 * Calibri, and four selectable lists: families, sizes, styles and weights. When an item in a list
 * is selected, its SelectionChanged handler writes the matching *Current property, which updates
 * the FontInfo and reloads the lists that depend on it. A family change reloads styles and
 * weights, and a style change reloads weights. The family list holds the system fonts, filtered by
 * SearchText and sorted by Source. Writing FontInfo pushes a font in and re-syncs every list,
 * while reading it gives a new object.
 */
using WelmeLio.Core.WPFGUI.Areas.ChooseFont.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.Text.Extensions;
using static WelmeLio.Core.Architecture.EntityRelationship.ApplicationInstance;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;

namespace WelmeLio.Core.WPFGUI.Areas.ChooseFont
{
    public class ChooseFontDialogModel: BaseViewModel
    {
        /// <summary>
        /// This is the single source of truth for the choice; the lists only show it and write back
        /// to it.
        /// </summary>
        private readonly FontManagment.Model.FontInfo _fontInfoCurrent = new FontManagment.Model.FontInfo("Calibri");

        readonly BoundItemCollectionSelect<FontFamily, ItemFontFamily> _viewFontFamilies;
        readonly BoundItemCollectionSelect<double, ItemFontSize> _viewFontSizes;
        readonly BoundItemCollectionSelect<FontStyle, ItemFontStyle> _viewFontStyles;
        readonly BoundItemCollectionSelect<FontWeight, ItemFontWeight> _viewFontWeights;

        private string? _searchText;
        /// <summary>
        /// A current size that is not in this list is still stored and reported, but no size entry
        /// is selected.
        /// </summary>
        private readonly int[] _defaultFontSizes =
        [
            8,9,10,11,12,14,16,18,20,22,24,26,28,36,48,72,96
        ];

        public ChooseFontDialogModel()
        {
            // Each list gets its SelectionChanged handler as it is created, so every list is wired
            // before anything is loaded or selected.
            _viewFontFamilies = new BoundItemCollectionSelect<FontFamily, ItemFontFamily>(t => new ItemFontFamily(t));
            _viewFontFamilies.SelectionChanged += _viewFontFamilies_SelectionChanged;
            _viewFontSizes = new BoundItemCollectionSelect<double, ItemFontSize>(t => new ItemFontSize(t));
            _viewFontSizes.SelectionChanged += _viewFontSizes_SelectionChanged;
            _viewFontStyles = new BoundItemCollectionSelect<FontStyle, ItemFontStyle>(t => new ItemFontStyle(t));
            _viewFontStyles.SelectionChanged += _viewFontStyles_SelectionChanged;
            _viewFontWeights = new BoundItemCollectionSelect<FontWeight, ItemFontWeight>(t => new ItemFontWeight(t));
            _viewFontWeights.SelectionChanged += _viewFontWeights_SelectionChanged;

            // The integer presets are cast to double because the size list is typed on double.
            _viewFontSizes.Load(_defaultFontSizes.Select(size => (double)size));

            // The family list must be filled first: CheckFamilySelection, called by
            // UpdateFontInfo, returns early when the list is empty.
            RefreshFontList();
            UpdateFontInfo();
        }

        public void Close()
        {
            // Only the family list's handler is detached here; the dialog calls this from its
            // Closed handler.
            if (_viewFontFamilies != null)
                _viewFontFamilies.SelectionChanged -= _viewFontFamilies_SelectionChanged;
        }
        public FontManagment.Model.FontInfo FontInfo
        {
            // Returns a new FontInfo built from the current one rather than the field itself.
            get { return new FontManagment.Model.FontInfo(_fontInfoCurrent); }
            set
            {
                // A null value is ignored, so the current choice stays as it was.
                if (value is not null)
                {
                    _fontInfoCurrent.UpdateFrom(value);
                    UpdateFontInfo();
                }
            }
        }
        public BoundItemCollectionSelect<FontFamily, ItemFontFamily> FontFamilyList
        {
            get
            {
                return _viewFontFamilies;
            }
        }
        public BoundItemCollectionSelect<double, ItemFontSize> FontSizeList
        {
            get
            {
                return _viewFontSizes;
            }
        }
        public BoundItemCollectionSelect<FontStyle, ItemFontStyle> FontStyleList
        {
            get
            {
                return _viewFontStyles;
            }
        }
        public BoundItemCollectionSelect<FontWeight, ItemFontWeight> FontWeightList
        {
            get
            {
                return _viewFontWeights;
            }
        }

        public string? SearchText
        {
            get { return _searchText; }
            set
            {
                // The filter is re-run only when the text actually changes.
                if (SetAndNotify(ref _searchText, value))
                {
                    // The family is captured before the reload so it can be reselected if it
                    // survives the filter. For example, with Arial current and the search "Cal",
                    // Arial drops out, index 0 of the filtered list is selected, and that index is
                    // sent through MsgShowIndex.
                    var familyCurrent = FontFamilyCurrent;
                    RefreshFontList();
                    CheckFamilySelection(familyCurrent);
                }
            }
        }
        public FontFamily? FontFamilyCurrent
        {
            get { return _fontInfoCurrent.Family; }
            private set
            {
                // The style and weight lists are cleared first, so a null family leaves both lists
                // empty.
                if (!Equals(_fontInfoCurrent.Family, value))
                {
                    _viewFontStyles.Clear();
                    _viewFontWeights.Clear();

                    _fontInfoCurrent.Family = value;

                    if (_fontInfoCurrent.Family is not null)
                    {
                        RefreshDependentLists();
                        // The previous style and weight are kept if the new family has them;
                        // otherwise the first entry of each list is selected.
                        CheckStyleSelection(_fontInfoCurrent.Style);
                        CheckWeightSelection(_fontInfoCurrent.Weight);
                    }

                    RaisePropertyChanged(nameof(FontInfo));
                    RaisePropertyChanged(nameof(ExampleText));
                }
            }
        }

        public double FontSizeCurrent
        {
            get { return _fontInfoCurrent.Size; }
            set
            {
                // Equality here is exact, but list selection uses a 0.1 tolerance. For example,
                // 11.95 highlights 12 because the difference is 0.05, while 13 highlights nothing.
                if (!Equals(_fontInfoCurrent.Size, value))
                {
                    _fontInfoCurrent.Size = value;
                    _viewFontSizes.SetSelectedItems(item => Math.Abs(item - _fontInfoCurrent.Size) < .1);

                    RaisePropertyChanged(nameof(FontSizeCurrent));
                    RaisePropertyChanged(nameof(FontInfo));
                }
            }
        }
        public FontStyle FontStyleCurrent
        {
            get { return _fontInfoCurrent.Style; }
            private set
            {
                if (!Equals(_fontInfoCurrent.Style, value))
                {
                    _viewFontWeights.Clear();
                    _fontInfoCurrent.Style = value;

                    // Only the weights of typefaces that have the new style are offered, so a
                    // weight list never shows a combination the family lacks.
                    _viewFontWeights.Load(_fontInfoCurrent.Family?
                        .FamilyTypefaces
                        .Where(face => face.Style.Equals(_fontInfoCurrent.Style))
                        .Select(face => face.Weight)
                        .Distinct());

                    CheckWeightSelection(_fontInfoCurrent.Weight);

                    RaisePropertyChanged(nameof(FontInfo));
                }
            }
        }
        public FontWeight FontWeightCurrent
        {
            get { return _fontInfoCurrent.Weight; }
            private set
            {
                if (!Equals(_fontInfoCurrent.Weight, value))
                {
                    _fontInfoCurrent.Weight = value;

                    RaisePropertyChanged(nameof(FontInfo));
                }
            }
        }
        public string ExampleText
        {
            // When Family is null, the null concatenates as an empty string and the text begins
            // with ":".
            get { return _fontInfoCurrent.Family?.Source + ":\nThe quick brown fox jumps over the lazy dog."; }
        }

        private void _viewFontFamilies_SelectionChanged(BoundItemCollection<FontFamily, ItemFontFamily> sender, BoundSelectChangeEventArgs<FontFamily> args)
        {
            // Deselection events are skipped, so only a newly selected entry drives the current
            // value.
            if (args.Item is null) return;
            if (!args.Item.IsSelected) return;

            FontFamilyCurrent = args.Item.Model;
        }
        private void _viewFontSizes_SelectionChanged(BoundItemCollection<double, ItemFontSize> sender, BoundSelectChangeEventArgs<double> args)
        {
            if (args.Item is null) return;
            if (!args.Item.IsSelected) return;

            FontSizeCurrent = args.Item.Model;
        }
        private void _viewFontStyles_SelectionChanged(BoundItemCollection<FontStyle, ItemFontStyle> sender, BoundSelectChangeEventArgs<FontStyle> args)
        {
            // When the event carries no item, the first selected entry is used instead, if there
            // is one.
            if (args.Item is null)
            {
                var item = _viewFontStyles.FirstSelectedEntry();
                if (item != null)
                    FontStyleCurrent = item.Model;
                return;
            }
            if (!args.Item.IsSelected) return;

            FontStyleCurrent = args.Item.Model;
        }
        private void _viewFontWeights_SelectionChanged(BoundItemCollection<FontWeight, ItemFontWeight> sender, BoundSelectChangeEventArgs<FontWeight> args)
        {
            if (args.Item is null)
            {
                var item = _viewFontWeights.FirstSelectedEntry();
                if (item != null)
                    FontWeightCurrent = item.Model;
                return;
            }
            if (!args.Item.IsSelected) return;

            FontWeightCurrent = args.Item.Model;
        }

        private void RefreshFontList()
        {
            // The sort by Source fixes the order that the indices sent through MsgShowIndex refer
            // to.
            _viewFontFamilies.Load(FilteredList().OrderBy(font => font.Source));
        }
        private IEnumerable<FontFamily> FilteredList()
        {
            var wildCard = _searchText.MakeOpenWildcard();
            // The filter is lazy: the system fonts are enumerated only when Load consumes the
            // sequence.
            foreach (var font in Fonts.SystemFontFamilies)
            {
                if (font.Source.IsWildcardMatch(wildCard, true))
                    yield return font;
            }
        }
        /// <summary>
        /// The order matters: the family must be settled first because the style and weight lists
        /// are derived from it, and styles are selected before weights.
        /// </summary>
        private void UpdateFontInfo()
        {
            CheckFamilySelection(_fontInfoCurrent.Family);
            RefreshDependentLists();
            CheckStyleSelection(_fontInfoCurrent.Style);
            CheckWeightSelection(_fontInfoCurrent.Weight);
            _viewFontSizes.SetSelectedItems(item => Math.Abs(item - _fontInfoCurrent.Size) <.1);
            RaisePropertyChanged(nameof(FontSizeCurrent));
            RaisePropertyChanged(nameof(FontInfo));
        }
        private void RefreshDependentLists()
        {
            // For example, a family with faces Normal/Bold and Italic/Normal yields the styles
            // Normal and Italic; with the style Italic, only the weight Normal is loaded.
            _viewFontStyles.Load(_fontInfoCurrent.Family?
                    .FamilyTypefaces
                    .Select(face => face.Style)
                    .Distinct());
            _viewFontWeights.Load(_fontInfoCurrent.Family?
                .FamilyTypefaces
                .Where(face => face.Style.Equals(_fontInfoCurrent.Style))
                .Select(face => face.Weight)
                .Distinct());
        }
        private void CheckFamilySelection(FontFamily? fontFamily)
        {
            if (_viewFontFamilies is null) return;
            if (_viewFontFamilies.Count == 0) return;

            // A null family skips matching and falls straight to the first entry.
            if (fontFamily is not null)
            {
                _viewFontFamilies.SetSelectedItems(item => item.Equals(fontFamily));
            }

            if (_viewFontFamilies.SelectedCount == 0)
            {
                _viewFontFamilies.SetSelectedIndex(0);
            }
            // The index of the chosen family is sent even when it is unchanged, so the view
            // scrolls it into sight after each refresh.
            Current.Mediator.SendOne<MsgShowIndex>(this, new MsgShowIndex(nameof(FontFamily), _viewFontFamilies.FirstSelectedIndex()));
        }
        private void CheckStyleSelection(FontStyle fontStyle)
        {
            if (_viewFontStyles is null) return;
            if (_viewFontStyles.Count == 0) return;

            // Matching by style happens only when nothing is selected yet; an existing selection
            // is left alone. If no entry matches, the first entry is used.
            if (_viewFontStyles.SelectedCount == 0)
            {
                _viewFontStyles.SetSelectedItems(item => item == fontStyle);
            }

            if (_viewFontStyles.SelectedCount == 0)
            {
                _viewFontStyles.SetSelectedIndex(0);
            }
        }

        private void CheckWeightSelection(FontWeight fontWeight)
        {
            if (_viewFontWeights is null) return;
            if (_viewFontWeights.Count == 0) return;

            if (_viewFontWeights.SelectedCount == 0)
            {
                _viewFontWeights.SetSelectedItems(item => item == fontWeight);
            }

            if (_viewFontWeights.SelectedCount == 0)
            {
                _viewFontWeights.SetSelectedIndex(0);
            }
        }
    }
}
