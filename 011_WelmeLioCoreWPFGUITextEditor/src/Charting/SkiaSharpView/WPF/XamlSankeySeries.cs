/*
 * Wraps a SankeySeries so it can be configured from WPF XAML and bindings. Each setting is a
 * dependency property whose default is read from a static SankeySeries. A property change reaches
 * the wrapped series only through the OnPropertyChanged override, which passes the property name
 * to MapChangeToBaseType to copy the new value across. Property getters, events and series methods
 * all read from or forward to that one wrapped instance, so dependency-property storage is only
 * the route by which values enter. Command properties are the exception: they stay in
 * dependency-property storage, and the first time each is set it hooks a handler onto the matching
 * wrapped event, which runs whatever command is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.Defaults;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.Drawing;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.Generators;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.Kernel;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.Kernel.Events;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.Kernel.Measure;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.Kernel.Providers;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.Kernel.Sketches;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.Measure;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.Painting;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.SkiaSharpView.Drawing.Geometries;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.SkiaSharpView.TypeConverters;
using WelmeLio.Core.WPFGUI.TextEditor.Charting.VisualStates;

namespace WelmeLio.Core.WPFGUI.TextEditor.Charting.SkiaSharpView.WPF;

/// <summary>
/// Defines a sankey series.
/// </summary>
/// <typeparam name="TModel">The type of the model.</typeparam>
/// <typeparam name="TVisual">The type of the visual.</typeparam>
/// <typeparam name="TLabel">The type of the data label.</typeparam>
[XamlClass(typeof(SankeySeries<,,>), TVisual = typeof(ColoredRoundedRectangleGeometry), TModel = typeof(SankeyNode))]
public class XamlSankeySeries<TModel, TVisual, TLabel>
    : XamlSeries, ISankeySeries, IXamlWrapper<SankeySeries<TModel, TVisual, TLabel>>
    where TModel : class
    where TVisual : BoundedDrawnGeometry, new()
    where TLabel : BaseLabelGeometry, new()
{
    /// <summary>
    /// The wrapped series that receives every mapped value, event subscription and forwarded call.
    /// It is readonly and created with the wrapper, so the wrapper never points at a different
    /// series and a null check is never needed.
    /// </summary>
    private readonly SankeySeries<TModel, TVisual, TLabel> _baseType = new();
    /// <summary>
    /// Names of the command properties that already have a forwarding handler on the wrapped
    /// series. It keeps each handler attached at most once however often the command is reassigned.
    /// Entries are only ever added, so a handler stays for the life of the wrapper.
    /// </summary>
    private HashSet<string> _setCommands = new();
    /// <summary>
    /// Exists only to supply dependency-property default values. Static initializers run in textual
    /// order, so this field must stay above the Register calls below, or they would read a null
    /// instance and throw while the type initializes. As a static in a generic class, there is one
    /// instance for each closed combination of TModel, TVisual and TLabel.
    /// </summary>
    private static readonly SankeySeries<TModel, TVisual, TLabel> _defaultSankeySeries = new();

    /// <summary>
    /// Identifies the <see cref="PointMeasuredCommand"/> dependency property.
    /// </summary>
    /// <remarks>Returns <see cref="ICommand" /> representing a command invoked when a point is measured; otherwise null.</remarks>
    public static readonly DependencyProperty PointMeasuredCommandProperty =
        DependencyProperty.Register(
            "PointMeasuredCommand", typeof(ICommand), typeof(XamlSankeySeries<TModel, TVisual, TLabel>), new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="PointCreatedCommand"/> dependency property.
    /// </summary>
    /// <remarks>Returns <see cref="ICommand" /> representing a command invoked when a point has been added to the chart; otherwise null.</remarks>
    public static readonly DependencyProperty PointCreatedCommandProperty =
        DependencyProperty.Register(
            "PointCreatedCommand", typeof(ICommand), typeof(XamlSankeySeries<TModel, TVisual, TLabel>), new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="DataPointerDownCommand"/> dependency property.
    /// </summary>
    /// <remarks>Returns <see cref="ICommand" /> representing a command invoked when a pointer down interaction
    /// occurs on a collection of <see cref="ChartPoint"/>; otherwise null.</remarks>
    public static readonly DependencyProperty DataPointerDownCommandProperty =
        DependencyProperty.Register(
            "DataPointerDownCommand", typeof(ICommand), typeof(XamlSankeySeries<TModel, TVisual, TLabel>), new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="ChartPointPointerHoverCommand"/> dependency property.
    /// </summary>
    /// <remarks>Returns <see cref="ICommand" /> representing a command invoked when a hover interaction
    /// occurs on a <see cref="ChartPoint"/>; otherwise null.</remarks>
    public static readonly DependencyProperty ChartPointPointerHoverCommandProperty =
        DependencyProperty.Register(
            "ChartPointPointerHoverCommand", typeof(ICommand), typeof(XamlSankeySeries<TModel, TVisual, TLabel>), new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="ChartPointPointerHoverLostCommand"/> dependency property.
    /// </summary>
    /// <remarks>Returns <see cref="ICommand" /> representing a command invoked when a hover lost interaction
    /// occurs on a <see cref="ChartPoint"/>; otherwise null.</remarks>
    public static readonly DependencyProperty ChartPointPointerHoverLostCommandProperty =
        DependencyProperty.Register(
            "ChartPointPointerHoverLostCommand", typeof(ICommand), typeof(XamlSankeySeries<TModel, TVisual, TLabel>), new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="ChartPointPointerDownCommand"/> dependency property.
    /// </summary>
    /// <remarks>Returns <see cref="ICommand" /> representing a command invoked when a pointer down interaction
    /// occurs on a <see cref="ChartPoint"/>; otherwise null.</remarks>
    public static readonly DependencyProperty ChartPointPointerDownCommandProperty =
        DependencyProperty.Register(
            "ChartPointPointerDownCommand", typeof(ICommand), typeof(XamlSankeySeries<TModel, TVisual, TLabel>), new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="PropertyChangedCommand"/> dependency property.
    /// </summary>
    /// <remarks>Returns <see cref="ICommand" /> representing a command invoked when a property changes; otherwise null.</remarks>
    public static readonly DependencyProperty PropertyChangedCommandProperty =
        DependencyProperty.Register(
            "PropertyChangedCommand", typeof(ICommand), typeof(XamlSankeySeries<TModel, TVisual, TLabel>), new PropertyMetadata(null));

    /// <summary>
    /// The registered name must equal nameof of the CLR property, because MapChangeToBaseType
    /// matches on args.Property.Name. A name that differs from every case label would be stored by
    /// WPF but never copied into the wrapped series.
    /// </summary>
    public static readonly DependencyProperty FillProperty =
                DependencyProperty.Register(
                nameof(Fill), typeof(Paint), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.Fill));

    /// <summary>
    /// The default is the Stroke paint of the static default series. Every wrapper of this closed
    /// type that has not set Stroke shares that one default object as its dependency-property
    /// default.
    /// </summary>
    public static readonly DependencyProperty StrokeProperty =
                DependencyProperty.Register(
                nameof(Stroke), typeof(Paint), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.Stroke));

    /// <summary>
    /// LinkFill follows the same route as Fill: SetValue, then OnPropertyChanged, then the LinkFill
    /// case, which assigns the Paint to the wrapped series.
    /// </summary>
    public static readonly DependencyProperty LinkFillProperty =
                DependencyProperty.Register(
                nameof(LinkFill), typeof(Paint), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.LinkFill));

    /// <summary>
    /// Registered as double. WPF rejects values of any other type on SetValue, so the unboxing cast
    /// (double) in MapChangeToBaseType always finds a boxed double. Example: NodeWidth = 20 in code
    /// arrives as 20.0.
    /// </summary>
    public static readonly DependencyProperty NodeWidthProperty =
                DependencyProperty.Register(
                nameof(NodeWidth), typeof(double), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.NodeWidth));

    /// <summary>
    /// Like NodeWidth, a double that the NodePadding case copies straight into the wrapped series.
    /// </summary>
    public static readonly DependencyProperty NodePaddingProperty =
                DependencyProperty.Register(
                nameof(NodePadding), typeof(double), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.NodePadding));

    /// <summary>
    /// NodeCornerRadius is copied unchanged. This wrapper applies no range check, so any double WPF
    /// accepts reaches the wrapped series.
    /// </summary>
    public static readonly DependencyProperty NodeCornerRadiusProperty =
                DependencyProperty.Register(
                nameof(NodeCornerRadius), typeof(double), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.NodeCornerRadius));

    /// <summary>
    /// Registered as int, to match the (int) unboxing cast in the LayoutIterations case.
    /// </summary>
    public static readonly DependencyProperty LayoutIterationsProperty =
                DependencyProperty.Register(
                nameof(LayoutIterations), typeof(int), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.LayoutIterations));

    /// <summary>
    /// An enum-typed property. The case casts the stored boxed enum back to SankeyLabelPosition.
    /// </summary>
    public static readonly DependencyProperty NodeLabelPositionProperty =
                DependencyProperty.Register(
                nameof(NodeLabelPosition), typeof(SankeyLabelPosition), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.NodeLabelPosition));

    /// <summary>
    /// The layout kind is copied through the Layout case as a SankeyLayoutKind.
    /// </summary>
    public static readonly DependencyProperty LayoutProperty =
                DependencyProperty.Register(
                nameof(Layout), typeof(SankeyLayoutKind), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.Layout));

    /// <summary>
    /// A double copied as-is by the ArcSpanDegrees case. Any meaning of the angle is left to the
    /// wrapped series.
    /// </summary>
    public static readonly DependencyProperty ArcSpanDegreesProperty =
                DependencyProperty.Register(
                nameof(ArcSpanDegrees), typeof(double), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.ArcSpanDegrees));

    /// <summary>
    /// A delegate-typed property. It is usually assigned from code or a binding, and null is a
    /// valid value that the case copies across as null.
    /// </summary>
    public static readonly DependencyProperty NodeColorMapperProperty =
                DependencyProperty.Register(
                nameof(NodeColorMapper), typeof(Func<TModel,LvcColor>), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.NodeColorMapper));

    /// <summary>
    /// Like NodeColorMapper, but the delegate takes a SankeyLink of TModel. Null is copied through
    /// unchanged.
    /// </summary>
    public static readonly DependencyProperty LinkColorMapperProperty =
                DependencyProperty.Register(
                nameof(LinkColorMapper), typeof(Func<SankeyLink<TModel>,LvcColor>), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.LinkColorMapper));

    /// <summary>
    /// Holds the link collection reference. Only assigning a different reference raises
    /// OnPropertyChanged, so changing the contents of the same collection does not go through this
    /// wrapper.
    /// </summary>
    public static readonly DependencyProperty LinksProperty =
                DependencyProperty.Register(
                nameof(Links), typeof(IEnumerable<SankeyLink<TModel>>), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.Links));

    /// <summary>
    /// A delegate that maps a model to a string. The LabelMapper case assigns it directly, and null
    /// is allowed.
    /// </summary>
    public static readonly DependencyProperty LabelMapperProperty =
                DependencyProperty.Register(
                nameof(LabelMapper), typeof(Func<TModel,string>), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.LabelMapper));

    /// <summary>
    /// Registered as Func&lt;ChartPoint,string&gt;, but the mapping case casts it to Func of the
    /// typed ChartPoint. The getter casts back through object, which works when the stored delegate
    /// is the same instance assigned through this wrapper.
    /// </summary>
    public static readonly DependencyProperty ToolTipLabelFormatterProperty =
                DependencyProperty.Register(
                nameof(ToolTipLabelFormatter), typeof(Func<ChartPoint,string>), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.ToolTipLabelFormatter));

    public static readonly DependencyProperty SeriesPropertiesProperty=
                DependencyProperty.Register(
                nameof(SeriesProperties), typeof(SeriesProperties), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.SeriesProperties));

    /// <summary>
    /// Exposed as SeriesName but copied into the wrapped series' Name. The default comes from the
    /// default series' Name, so the dependency property and the Name it maps to start out matching.
    /// </summary>
    public static readonly DependencyProperty SeriesNameProperty =
                DependencyProperty.Register(
                nameof(SeriesName), typeof(string), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.Name));

    /// <summary>
    /// Typed object so that any collection, or the result of ValuesTypeConverter, is accepted. The
    /// Values case hands the value to ValuesMap instead of assigning it directly.
    /// </summary>
    public static readonly DependencyProperty ValuesProperty =
                DependencyProperty.Register(
                nameof(Values), typeof(object), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.Values));

    /// <summary>
    /// A double copied by the Pivot case.
    /// </summary>
    public static readonly DependencyProperty PivotProperty =
                DependencyProperty.Register(
                nameof(Pivot), typeof(double), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.Pivot));

    /// <summary>
    /// A delegate that turns a model and an int into a Coordinate. The Mapping case copies it, null
    /// included.
    /// </summary>
    public static readonly DependencyProperty MappingProperty =
                DependencyProperty.Register(
                nameof(Mapping), typeof(Func<TModel,int,Coordinate>), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.Mapping));

    /// <summary>
    /// A string copied by the GeometrySvg case. A null reference casts to string without error.
    /// </summary>
    public static readonly DependencyProperty GeometrySvgProperty =
                DependencyProperty.Register(
                nameof(GeometrySvg), typeof(string), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.GeometrySvg));

    /// <summary>
    /// An int copied by the ZIndex case.
    /// </summary>
    public static readonly DependencyProperty ZIndexProperty =
                DependencyProperty.Register(
                nameof(ZIndex), typeof(int), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.ZIndex));

    /// <summary>
    /// Stored like ToolTipLabelFormatter, as the untyped Func. The case casts it to the typed-point
    /// Func before assigning it.
    /// </summary>
    public static readonly DependencyProperty DataLabelsFormatterProperty =
                DependencyProperty.Register(
                nameof(DataLabelsFormatter), typeof(Func<ChartPoint,string>), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.DataLabelsFormatter));

    /// <summary>
    /// A bool copied by the IsHoverable case.
    /// </summary>
    public static readonly DependencyProperty IsHoverableProperty =
                DependencyProperty.Register(
                nameof(IsHoverable), typeof(bool), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.IsHoverable));

    /// <summary>
    /// A bool copied by the IsVisibleAtLegend case.
    /// </summary>
    public static readonly DependencyProperty IsVisibleAtLegendProperty =
                DependencyProperty.Register(
                nameof(IsVisibleAtLegend), typeof(bool), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.IsVisibleAtLegend));

    /// <summary>
    /// Typed LvcPoint. The DataPadding setter carries PointTypeConverter so the value can be
    /// written as text in XAML.
    /// </summary>
    public static readonly DependencyProperty DataPaddingProperty =
                DependencyProperty.Register(
                nameof(DataPadding), typeof(LvcPoint), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.DataPadding));

    /// <summary>
    /// A nullable TimeSpan, so null is a legal stored value. The (TimeSpan?) cast in the case keeps
    /// null as null.
    /// </summary>
    public static readonly DependencyProperty AnimationsSpeedProperty =
                DependencyProperty.Register(
                nameof(AnimationsSpeed), typeof(TimeSpan?), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.AnimationsSpeed));

    /// <summary>
    /// A float-to-float delegate copied by the EasingFunction case.
    /// </summary>
    public static readonly DependencyProperty EasingFunctionProperty =
                DependencyProperty.Register(
                nameof(EasingFunction), typeof(Func<float,float>), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.EasingFunction));

    /// <summary>
    /// The DataFactory of TModel, copied by reference in its case.
    /// </summary>
    public static readonly DependencyProperty DataFactoryProperty =
                DependencyProperty.Register(
                nameof(DataFactory), typeof(DataFactory<TModel>), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.DataFactory));

    /// <summary>
    /// A double copied by the MiniatureShapeSize case.
    /// </summary>
    public static readonly DependencyProperty MiniatureShapeSizeProperty =
                DependencyProperty.Register(
                nameof(MiniatureShapeSize), typeof(double), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.MiniatureShapeSize));

    /// <summary>
    /// A double copied by the MiniatureStrokeThickness case.
    /// </summary>
    public static readonly DependencyProperty MiniatureStrokeThicknessProperty =
                DependencyProperty.Register(
                nameof(MiniatureStrokeThickness), typeof(double), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.MiniatureStrokeThickness));

    /// <summary>
    /// A bool copied by the ShowDataLabels case.
    /// </summary>
    public static readonly DependencyProperty ShowDataLabelsProperty =
                DependencyProperty.Register(
                nameof(ShowDataLabels), typeof(bool), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.ShowDataLabels));

    /// <summary>
    /// The label paint. It accepts a hex string through HexToPaintTypeConverter on the CLR
    /// property, and null passes through the Paint cast.
    /// </summary>
    public static readonly DependencyProperty DataLabelsPaintProperty =
                DependencyProperty.Register(
                nameof(DataLabelsPaint), typeof(Paint), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.DataLabelsPaint));

    /// <summary>
    /// A double copied by the DataLabelsSize case.
    /// </summary>
    public static readonly DependencyProperty DataLabelsSizeProperty =
                DependencyProperty.Register(
                nameof(DataLabelsSize), typeof(double), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.DataLabelsSize));

    /// <summary>
    /// A double copied by the DataLabelsRotation case.
    /// </summary>
    public static readonly DependencyProperty DataLabelsRotationProperty =
                DependencyProperty.Register(
                nameof(DataLabelsRotation), typeof(double), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.DataLabelsRotation));

    /// <summary>
    /// Typed Padding. The CLR setter's PaddingTypeConverter lets XAML supply it as text.
    /// </summary>
    public static readonly DependencyProperty DataLabelsPaddingProperty =
                DependencyProperty.Register(
                nameof(DataLabelsPadding), typeof(Padding), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.DataLabelsPadding));

    /// <summary>
    /// A double copied by the DataLabelsMaxWidth case.
    /// </summary>
    public static readonly DependencyProperty DataLabelsMaxWidthProperty =
                DependencyProperty.Register(
                nameof(DataLabelsMaxWidth), typeof(double), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.DataLabelsMaxWidth));

    /// <summary>
    /// Typed object. Its case assigns the stored value without a cast, so any object or null is
    /// copied.
    /// </summary>
    public static readonly DependencyProperty TagProperty =
                DependencyProperty.Register(
                nameof(Tag), typeof(object), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.Tag));

    /// <summary>
    /// A bool copied by the IsVisible case.
    /// </summary>
    public static readonly DependencyProperty IsVisibleProperty =
                DependencyProperty.Register(
                nameof(IsVisible), typeof(bool), typeof(XamlSankeySeries<TModel, TVisual, TLabel >), new PropertyMetadata(_defaultSankeySeries.IsVisible));

    /// <summary>
    /// Hands the wrapped series to the XamlSeries base. The null-forgiving operator only quiets
    /// nullability analysis, since _baseType is readonly and set at construction.
    /// </summary>
    protected override ISeries WrappedSeries => _baseType!;
    /// <summary>
    /// Gives callers that reach the wrapper through IXamlWrapper the same wrapped instance.
    /// </summary>
    SankeySeries<TModel, TVisual, TLabel>? IXamlWrapper<SankeySeries<TModel, TVisual, TLabel>>.WrappedObject => _baseType;

    /// <summary>
    /// Explicit interface members like this one read and write the wrapped series directly. They
    /// skip SetValue, so the matching dependency property, where one exists, keeps its old value.
    /// </summary>
    Func<ChartPoint, string>? ISankeySeries.TooltipLabelFormatter { get => _baseType.TooltipLabelFormatter; set => _baseType.TooltipLabelFormatter = value; }
    /// <summary>
    /// Writes SeriesProperties on the wrapped series directly, without going through
    /// dependency-property storage.
    /// </summary>
    SeriesProperties IInternalSeries.SeriesProperties { get => _baseType.SeriesProperties; set => _baseType.SeriesProperties = value; }
    /// <summary>
    /// Unlike the public Values setter, which goes through ValuesMap, this interface setter assigns
    /// the wrapped series' Values as-is.
    /// </summary>
    IEnumerable ISeries.Values { get => _baseType.Values; set => _baseType.Values = value; }
    /// <summary>
    /// The series id is stored only on the wrapped series and has no dependency property.
    /// </summary>
    int ISeries.SeriesId { get => _baseType.SeriesId; set => _baseType.SeriesId = value; }
    /// <summary>
    /// A read-only pass-through. The wrapper adds no logic to the pointer-down hit decision.
    /// </summary>
    bool ISeries.RequiresFindClosestOnPointerDown => _baseType.RequiresFindClosestOnPointerDown;
    /// <summary>
    /// Writes the formatter on the wrapped series directly. DataLabelsFormatterProperty keeps its
    /// previous value.
    /// </summary>
    Func<ChartPoint, string>? ISeries.DataLabelsFormatter { get => _baseType.DataLabelsFormatter; set => _baseType.DataLabelsFormatter = value; }

    /// <inheritdoc cref="ISeries.VisualStates"/>
    public VisualStatesDictionary VisualStates => _baseType.VisualStates;
    /// <summary>
    /// Reports the wrapped series' chart element source, so chart code that inspects the wrapper is
    /// led to the inner series.
    /// </summary>
    ChartElement IChartElement.ChartElementSource => _baseType.ChartElementSource;

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.Fill"/>
    [System.ComponentModel.TypeConverter(typeof(HexToPaintTypeConverter))]
    public Paint Fill { get => _baseType.Fill; set => SetValue(FillProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.Stroke"/>
    [System.ComponentModel.TypeConverter(typeof(HexToPaintTypeConverter))]
    public Paint Stroke { get => _baseType.Stroke; set => SetValue(StrokeProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.LinkFill"/>
    [System.ComponentModel.TypeConverter(typeof(HexToPaintTypeConverter))]
    public Paint LinkFill { get => _baseType.LinkFill; set => SetValue(LinkFillProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.NodeWidth"/>
    public double NodeWidth { get => _baseType.NodeWidth; set => SetValue(NodeWidthProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.NodePadding"/>
    public double NodePadding { get => _baseType.NodePadding; set => SetValue(NodePaddingProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.NodeCornerRadius"/>
    public double NodeCornerRadius { get => _baseType.NodeCornerRadius; set => SetValue(NodeCornerRadiusProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.LayoutIterations"/>
    public int LayoutIterations { get => _baseType.LayoutIterations; set => SetValue(LayoutIterationsProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.NodeLabelPosition"/>
    public SankeyLabelPosition NodeLabelPosition { get => _baseType.NodeLabelPosition; set => SetValue(NodeLabelPositionProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.Layout"/>
    public SankeyLayoutKind Layout { get => _baseType.Layout; set => SetValue(LayoutProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.ArcSpanDegrees"/>
    public double ArcSpanDegrees { get => _baseType.ArcSpanDegrees; set => SetValue(ArcSpanDegreesProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.NodeColorMapper"/>
    public Func<TModel, LvcColor>? NodeColorMapper { get => _baseType.NodeColorMapper; set => SetValue(NodeColorMapperProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.LinkColorMapper"/>
    public Func<SankeyLink<TModel>, LvcColor>? LinkColorMapper { get => _baseType.LinkColorMapper; set => SetValue(LinkColorMapperProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.Links"/>
    public IEnumerable<SankeyLink<TModel>>? Links { get => _baseType.Links; set => SetValue(LinksProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.LabelMapper"/>
    public Func<TModel, string>? LabelMapper { get => _baseType.LabelMapper; set => SetValue(LabelMapperProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.ToolTipLabelFormatter"/>
    public Func<ChartPoint, string>? ToolTipLabelFormatter { get => (Func<ChartPoint, string>?)(object?)_baseType.ToolTipLabelFormatter; set => SetValue(ToolTipLabelFormatterProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.SeriesProperties"/>
    public SeriesProperties SeriesProperties { get => _baseType.SeriesProperties; set => SetValue(SeriesPropertiesProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.Name"/>
    public string SeriesName { get => _baseType.Name; set => SetValue(SeriesNameProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.Values"/>
    [System.ComponentModel.TypeConverter(typeof(ValuesTypeConverter))]
    public object? Values { get => _baseType.Values; set => SetValue(ValuesProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.Pivot"/>
    public double Pivot { get => _baseType.Pivot; set => SetValue(PivotProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.Mapping"/>
    public Func<TModel, int, Coordinate>? Mapping { get => _baseType.Mapping; set => SetValue(MappingProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.GeometrySvg"/>
    public string? GeometrySvg { get => _baseType.GeometrySvg; set => SetValue(GeometrySvgProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.ZIndex"/>
    public int ZIndex { get => _baseType.ZIndex; set => SetValue(ZIndexProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.DataLabelsFormatter"/>
    public Func<ChartPoint, string>? DataLabelsFormatter { get => (Func<ChartPoint, string>?)(object?)_baseType.DataLabelsFormatter; set => SetValue(DataLabelsFormatterProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.IsHoverable"/>
    public bool IsHoverable { get => _baseType.IsHoverable; set => SetValue(IsHoverableProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.IsVisibleAtLegend"/>
    public bool IsVisibleAtLegend { get => _baseType.IsVisibleAtLegend; set => SetValue(IsVisibleAtLegendProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.DataPadding"/>
    [System.ComponentModel.TypeConverter(typeof(PointTypeConverter))]
    public LvcPoint DataPadding { get => _baseType.DataPadding; set => SetValue(DataPaddingProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.AnimationsSpeed"/>
    public TimeSpan? AnimationsSpeed { get => _baseType.AnimationsSpeed; set => SetValue(AnimationsSpeedProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.EasingFunction"/>
    public Func<float, float>? EasingFunction { get => _baseType.EasingFunction; set => SetValue(EasingFunctionProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.DataFactory"/>
    public DataFactory<TModel> DataFactory { get => _baseType.DataFactory; set => SetValue(DataFactoryProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.MiniatureShapeSize"/>
    public double MiniatureShapeSize { get => _baseType.MiniatureShapeSize; set => SetValue(MiniatureShapeSizeProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.MiniatureStrokeThickness"/>
    public double MiniatureStrokeThickness { get => _baseType.MiniatureStrokeThickness; set => SetValue(MiniatureStrokeThicknessProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.ShowDataLabels"/>
    public bool ShowDataLabels { get => _baseType.ShowDataLabels; set => SetValue(ShowDataLabelsProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.DataLabelsPaint"/>
    [System.ComponentModel.TypeConverter(typeof(HexToPaintTypeConverter))]
    public Paint? DataLabelsPaint { get => _baseType.DataLabelsPaint; set => SetValue(DataLabelsPaintProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.DataLabelsSize"/>
    public double DataLabelsSize { get => _baseType.DataLabelsSize; set => SetValue(DataLabelsSizeProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.DataLabelsRotation"/>
    public double DataLabelsRotation { get => _baseType.DataLabelsRotation; set => SetValue(DataLabelsRotationProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.DataLabelsPadding"/>
    [System.ComponentModel.TypeConverter(typeof(PaddingTypeConverter))]
    public Padding DataLabelsPadding { get => _baseType.DataLabelsPadding; set => SetValue(DataLabelsPaddingProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.DataLabelsMaxWidth"/>
    public double DataLabelsMaxWidth { get => _baseType.DataLabelsMaxWidth; set => SetValue(DataLabelsMaxWidthProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.Tag"/>
    public object? Tag { get => _baseType.Tag; set => SetValue(TagProperty, value); }

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.IsVisible"/>
    public bool IsVisible { get => _baseType.IsVisible; set => SetValue(IsVisibleProperty, value); }

    /// <summary>
    /// Occurs when a point instance is measured.
    /// </summary>
    /// <remarks>Subscribe to this event to receive notifications when a point is measured.</remarks>
    public event Action<ChartPoint<TModel, TVisual, TLabel>>? PointMeasured
    {
        // The handler is stored on the wrapped series' event, and the wrapper keeps no list of its
        // own.
        add => _baseType.PointMeasured += value;
        // Removal forwards to the same event, so it takes effect only if the same delegate
        // instance is passed.
        remove => _baseType.PointMeasured -= value;
    }

    /// <summary>
    /// The point measured command property.
    /// </summary>
    public ICommand? PointMeasuredCommand
    {
        // Unlike the other properties, a command is read from dependency-property storage and not
        // from the wrapped series, because the wrapped series has no command to hold.
        get => (ICommand?)GetValue(PointMeasuredCommandProperty);
        // Setting the command raises OnPropertyChanged, and the PointMeasuredCommand case attaches
        // the forwarding handler the first time a change is seen.
        set => SetValue(PointMeasuredCommandProperty, value);
    }

    /// <summary>
    /// Occurs after a point instance has been added to a chart.
    /// </summary>
    /// <remarks>Subscribe to this event to receive notifications when a point is created.</remarks>
    public event Action<ChartPoint<TModel, TVisual, TLabel>>? PointCreated
    {
        // Forwards PointCreated subscriptions to the wrapped series.
        add => _baseType.PointCreated += value;
        remove => _baseType.PointCreated -= value;
    }

    /// <summary>
    /// The point created command property.
    /// </summary>
    public ICommand? PointCreatedCommand
    {
        // Read from dependency-property storage each time the forwarding handler runs, so a
        // replaced command is used on the next event.
        get => (ICommand?)GetValue(PointCreatedCommandProperty);
        set => SetValue(PointCreatedCommandProperty, value);
    }

    /// <summary>
    /// Occurs when a pointer down interaction occurs on a collection of <see cref="ChartPoint"/>.
    /// </summary>
    public event ChartPointsHandler<TModel, TVisual, TLabel>? DataPointerDown
    {
        // Forwards DataPointerDown subscriptions, whose handler receives the chart view and the
        // hit points.
        add => _baseType.DataPointerDown += value;
        remove => _baseType.DataPointerDown -= value;
    }

    /// <summary>
    /// The data pointer down command property.
    /// </summary>
    public ICommand? DataPointerDownCommand
    {
        // Assigning this command hooks the wrapped DataPointerDown event once, through
        // MapChangeToBaseType.
        get => (ICommand?)GetValue(DataPointerDownCommandProperty);
        set => SetValue(DataPointerDownCommandProperty, value);
    }

    /// <summary>
    /// Occurs when a hover interaction occurs on a <see cref="ChartPoint"/>.
    /// </summary>
    public event ChartPointHandler<TModel, TVisual, TLabel>? ChartPointPointerHover
    {
        // Forwards hover subscriptions to the wrapped series.
        add => _baseType.ChartPointPointerHover += value;
        remove => _baseType.ChartPointPointerHover -= value;
    }

    /// <summary>
    /// The chart point pointer hover command property.
    /// </summary>
    public ICommand? ChartPointPointerHoverCommand
    {
        // Assigning this command hooks ChartPointPointerHover once. Later assignments only replace
        // the value that the hook reads.
        get => (ICommand?)GetValue(ChartPointPointerHoverCommandProperty);
        set => SetValue(ChartPointPointerHoverCommandProperty, value);
    }

    /// <summary>
    /// Occurs when a hover lost interaction occurs on a <see cref="ChartPoint"/>.
    /// </summary>
    public event ChartPointHandler<TModel, TVisual, TLabel>? ChartPointPointerHoverLost
    {
        // Forwards hover-lost subscriptions to the wrapped series.
        add => _baseType.ChartPointPointerHoverLost += value;
        remove => _baseType.ChartPointPointerHoverLost -= value;
    }

    /// <summary>
    /// The chart point pointer hover lost command property.
    /// </summary>
    public ICommand? ChartPointPointerHoverLostCommand
    {
        // Assigning this command hooks ChartPointPointerHoverLost once.
        get => (ICommand?)GetValue(ChartPointPointerHoverLostCommandProperty);
        set => SetValue(ChartPointPointerHoverLostCommandProperty, value);
    }

    /// <summary>
    /// Occurs when a pointer down interaction occurs on a <see cref="ChartPoint"/>.
    /// </summary>
    public event ChartPointHandler<TModel, TVisual, TLabel>? ChartPointPointerDown
    {
        // Forwards pointer-down subscriptions for single points to the wrapped series.
        add => _baseType.ChartPointPointerDown += value;
        remove => _baseType.ChartPointPointerDown -= value;
    }

    /// <summary>
    /// The chart point pointer down command property.
    /// </summary>
    public ICommand? ChartPointPointerDownCommand
    {
        // Assigning this command hooks ChartPointPointerDown once.
        get => (ICommand?)GetValue(ChartPointPointerDownCommandProperty);
        set => SetValue(ChartPointPointerDownCommandProperty, value);
    }

    /// <summary>
    /// Occurs when a property changes its value.
    /// </summary>
    public new event PropertyChangedEventHandler? PropertyChanged
    {
        // The new modifier hides the inherited PropertyChanged. Code that holds this object as its
        // own type subscribes to the wrapped series' notifications, while code that holds it as
        // the base type reaches the inherited event.
        add => _baseType.PropertyChanged += value;
        remove => _baseType.PropertyChanged -= value;
    }

    /// <summary>
    /// The property changed command property.
    /// </summary>
    public ICommand? PropertyChangedCommand
    {
        // Assigning this command hooks the wrapped series' PropertyChanged once. The command
        // receives the sender and the event args together.
        get => (ICommand?)GetValue(PropertyChangedCommandProperty);
        set => SetValue(PropertyChangedCommandProperty, value);
    }

    /// <inheritdoc cref="Series.Invalidate(Chart)"/>
    public void Invalidate(Chart chart) => _baseType.Invalidate(chart);

    /// <inheritdoc cref="Series.GetPrimaryToolTipText(ChartPoint)"/>
    public string GetPrimaryToolTipText(ChartPoint point) => _baseType.GetPrimaryToolTipText(point);

    /// <inheritdoc cref="Series.GetSecondaryToolTipText(ChartPoint)"/>
    public string GetSecondaryToolTipText(ChartPoint point) => _baseType.GetSecondaryToolTipText(point);

    /// <inheritdoc cref="Series.GetMiniatureGeometry(ChartPoint)"/>
    public IDrawnElement GetMiniatureGeometry(ChartPoint point) => _baseType.GetMiniatureGeometry(point);

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.SoftDeleteOrDispose(IChartView)"/>
    public void SoftDeleteOrDispose(IChartView chart) => _baseType.SoftDeleteOrDispose(chart);

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.GetStackGroup"/>
    public int GetStackGroup() => _baseType.GetStackGroup();

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.RestartAnimations"/>
    public void RestartAnimations() => _baseType.RestartAnimations();

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.GetDataLabelText(ChartPoint)"/>
    public string GetDataLabelText(ChartPoint point) => _baseType.GetDataLabelText(point);

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.RemoveFromUI(Chart)"/>
    public void RemoveFromUI(Chart chart) => _baseType.RemoveFromUI(chart);

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.ConvertToTypedChartPoint(ChartPoint)"/>
    public ChartPoint<TModel, TVisual, TLabel> ConvertToTypedChartPoint(ChartPoint point) => _baseType.ConvertToTypedChartPoint(point);

    /// <inheritdoc cref="SankeySeries{TModel,TVisual,TLabel}.RemoveOldPaints(IChartView)"/>
    public void RemoveOldPaints(IChartView chart) => _baseType.RemoveOldPaints(chart);

    /// <summary>
    /// Point enumeration is done entirely by the wrapped series.
    /// </summary>
    IEnumerable<ChartPoint> ISeries.Fetch(Chart chart) => _baseType.Fetch(chart);

    /// <summary>
    /// Hit testing passes every argument unchanged to the wrapped series.
    /// </summary>
    IEnumerable<ChartPoint> ISeries.FindHitPoints(Chart chart, LvcPoint pointerPosition, FindingStrategy strategy, FindPointFor findPointFor) =>
        _baseType.FindHitPoints(chart, pointerPosition, strategy, findPointFor);

    /// <summary>
    /// Pointer-enter handling is forwarded with the point unchanged.
    /// </summary>
    void ISeries.OnPointerEnter(ChartPoint point) => _baseType.OnPointerEnter(point);

    /// <summary>
    /// Pointer-leave handling is forwarded with the point unchanged.
    /// </summary>
    void ISeries.OnPointerLeft(ChartPoint point) => _baseType.OnPointerLeft(point);

    /// <summary>
    /// Forwards a pointer-down on data. This can in turn raise the wrapped DataPointerDown event
    /// that a command handler may be hooked to.
    /// </summary>
    void ISeries.OnDataPointerDown(IChartView chart, IEnumerable<ChartPoint> points, LvcPoint pointer) =>
        _baseType.OnDataPointerDown(chart, points, pointer);

    /// <summary>
    /// The untyped ISeries events are separate from the typed public events above, so a handler
    /// added here goes to the wrapped series' ISeries implementation.
    /// </summary>
    event Action<ChartPoint> ISeries.PointMeasured
    {
        // The cast to ISeries selects the wrapped series' untyped PointMeasured event and not its
        // typed one.
        add => ((ISeries)_baseType).PointMeasured += value;
        remove => ((ISeries)_baseType).PointMeasured -= value;
    }
    /// <summary>
    /// The same cast pattern, for the untyped PointCreated event.
    /// </summary>
    event Action<ChartPoint> ISeries.PointCreated
    {
        add => ((ISeries)_baseType).PointCreated += value;
        remove => ((ISeries)_baseType).PointCreated -= value;
    }
    /// <summary>
    /// The untyped DataPointerDown takes the non-generic ChartPointsHandler, so the cast is needed
    /// to reach that event.
    /// </summary>
    event ChartPointsHandler ISeries.DataPointerDown
    {
        add => ((ISeries)_baseType).DataPointerDown += value;
        remove => ((ISeries)_baseType).DataPointerDown -= value;
    }
    /// <summary>
    /// Forwards untyped hover subscriptions through the ISeries view of the wrapped series.
    /// </summary>
    event ChartPointHandler ISeries.ChartPointPointerHover
    {
        add => ((ISeries)_baseType).ChartPointPointerHover += value;
        remove => ((ISeries)_baseType).ChartPointPointerHover -= value;
    }
    /// <summary>
    /// Forwards untyped hover-lost subscriptions the same way.
    /// </summary>
    event ChartPointHandler ISeries.ChartPointPointerHoverLost
    {
        add => ((ISeries)_baseType).ChartPointPointerHoverLost += value;
        remove => ((ISeries)_baseType).ChartPointPointerHoverLost -= value;
    }
    /// <summary>
    /// Forwards untyped single-point pointer-down subscriptions the same way.
    /// </summary>
    event ChartPointHandler ISeries.ChartPointPointerDown
    {
        add => ((ISeries)_baseType).ChartPointPointerDown += value;
        remove => ((ISeries)_baseType).ChartPointPointerDown -= value;
    }

    /// <inheritdoc cref="DependencyObject.OnPropertyChanged(DependencyPropertyChangedEventArgs)" />
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs args)
    {
        // The inherited change handling runs first, and only then is the value copied into the
        // wrapped series.
        base.OnPropertyChanged(args);
        // Propagation lives here, not in the CLR setters, because the XAML loader and the binding
        // engine call SetValue directly. WPF calls this only when the effective value changes, so
        // assigning the value a property already holds does not reach the wrapped series.
        MapChangeToBaseType(args.Property.Name);
    }

    /// <summary>
    /// Reads the current value back with GetValue and assigns it to the wrapped series. Example:
    /// NodeWidth = 20 calls SetValue with 20.0, the change arrives named "NodeWidth", the case sets
    /// _baseType.NodeWidth to 20.0, and the NodeWidth getter then returns 20.0.
    /// </summary>
    private void MapChangeToBaseType(string? propertyName = null)
    {
        // A name that matches no case label falls through and does nothing. This covers the null
        // default argument and dependency properties declared on base classes.
        switch (propertyName)
        {
            case nameof(Fill):
                // Casting a null reference to Paint succeeds, so clearing Fill passes null to the
                // wrapped series.
                _baseType.Fill = (Paint)GetValue(FillProperty);
                break;
            case nameof(Stroke):
                _baseType.Stroke = (Paint)GetValue(StrokeProperty);
                break;
            case nameof(LinkFill):
                _baseType.LinkFill = (Paint)GetValue(LinkFillProperty);
                break;
            case nameof(NodeWidth):
                // The unboxing cast needs a boxed double, which the typeof(double) registration
                // guarantees.
                _baseType.NodeWidth = (double)GetValue(NodeWidthProperty);
                break;
            case nameof(NodePadding):
                _baseType.NodePadding = (double)GetValue(NodePaddingProperty);
                break;
            case nameof(NodeCornerRadius):
                _baseType.NodeCornerRadius = (double)GetValue(NodeCornerRadiusProperty);
                break;
            case nameof(LayoutIterations):
                // Unboxes to int to match the LayoutIterations registration.
                _baseType.LayoutIterations = (int)GetValue(LayoutIterationsProperty);
                break;
            case nameof(NodeLabelPosition):
                // The enum value is unboxed back to SankeyLabelPosition before it is assigned.
                _baseType.NodeLabelPosition = (SankeyLabelPosition)GetValue(NodeLabelPositionProperty);
                break;
            case nameof(Layout):
                _baseType.Layout = (SankeyLayoutKind)GetValue(LayoutProperty);
                break;
            case nameof(ArcSpanDegrees):
                _baseType.ArcSpanDegrees = (double)GetValue(ArcSpanDegreesProperty);
                break;
            case nameof(NodeColorMapper):
                // Delegate casts pass null through, so clearing the mapper assigns null.
                _baseType.NodeColorMapper = (Func<TModel,LvcColor>)GetValue(NodeColorMapperProperty);
                break;
            case nameof(LinkColorMapper):
                _baseType.LinkColorMapper = (Func<SankeyLink<TModel>,LvcColor>)GetValue(LinkColorMapperProperty);
                break;
            case nameof(Links):
                // Passes the collection reference as-is, without copying.
                _baseType.Links = (IEnumerable<SankeyLink<TModel>>)GetValue(LinksProperty);
                break;
            case nameof(LabelMapper):
                _baseType.LabelMapper = (Func<TModel,string>)GetValue(LabelMapperProperty);
                break;
            case nameof(ToolTipLabelFormatter):
                // Delegate variance lets a Func taking the base ChartPoint be cast to a Func
                // taking the typed point, as long as the typed point derives from ChartPoint.
                _baseType.ToolTipLabelFormatter = ((Func<ChartPoint<TModel, TVisual, TLabel>, string>)GetValue(ToolTipLabelFormatterProperty));
                break;
            case nameof(SeriesName):
                // The wrapper's SeriesName becomes the wrapped series' Name.
                _baseType.Name = (string)GetValue(SeriesNameProperty);
                break;
            case nameof(Values):
                // Values are handed to ValuesMap and not assigned directly, so whatever ValuesMap
                // does with them applies to this path.
                ValuesMap(GetValue(ValuesProperty));
                break;
            case nameof(Pivot):
                _baseType.Pivot = (double)GetValue(PivotProperty);
                break;
            case nameof(Mapping):
                _baseType.Mapping = (Func<TModel,int,Coordinate>)GetValue(MappingProperty);
                break;
            case nameof(GeometrySvg):
                // A null string passes through the cast unchanged.
                _baseType.GeometrySvg = (string)GetValue(GeometrySvgProperty);
                break;
            case nameof(ZIndex):
                _baseType.ZIndex = (int)GetValue(ZIndexProperty);
                break;
            case nameof(DataLabelsFormatter):
                // Uses the same variance cast as ToolTipLabelFormatter, for data labels.
                _baseType.DataLabelsFormatter = ((Func<ChartPoint<TModel, TVisual, TLabel>, string>)GetValue(DataLabelsFormatterProperty));
                break;
            case nameof(IsHoverable):
                _baseType.IsHoverable = (bool)GetValue(IsHoverableProperty);
                break;
            case nameof(IsVisibleAtLegend):
                _baseType.IsVisibleAtLegend = (bool)GetValue(IsVisibleAtLegendProperty);
                break;
            case nameof(DataPadding):
                // Unboxes the stored LvcPoint from its typeof(LvcPoint) registration.
                _baseType.DataPadding = (LvcPoint)GetValue(DataPaddingProperty);
                break;
            case nameof(AnimationsSpeed):
                // The nullable cast keeps a cleared speed as null and does not throw.
                _baseType.AnimationsSpeed = (TimeSpan?)GetValue(AnimationsSpeedProperty);
                break;
            case nameof(EasingFunction):
                _baseType.EasingFunction = (Func<float,float>)GetValue(EasingFunctionProperty);
                break;
            case nameof(DataFactory):
                _baseType.DataFactory = (DataFactory<TModel>)GetValue(DataFactoryProperty);
                break;
            case nameof(MiniatureShapeSize):
                _baseType.MiniatureShapeSize = (double)GetValue(MiniatureShapeSizeProperty);
                break;
            case nameof(MiniatureStrokeThickness):
                _baseType.MiniatureStrokeThickness = (double)GetValue(MiniatureStrokeThicknessProperty);
                break;
            case nameof(ShowDataLabels):
                _baseType.ShowDataLabels = (bool)GetValue(ShowDataLabelsProperty);
                break;
            case nameof(DataLabelsPaint):
                _baseType.DataLabelsPaint = (Paint)GetValue(DataLabelsPaintProperty);
                break;
            case nameof(DataLabelsSize):
                _baseType.DataLabelsSize = (double)GetValue(DataLabelsSizeProperty);
                break;
            case nameof(DataLabelsRotation):
                _baseType.DataLabelsRotation = (double)GetValue(DataLabelsRotationProperty);
                break;
            case nameof(DataLabelsPadding):
                _baseType.DataLabelsPadding = (Padding)GetValue(DataLabelsPaddingProperty);
                break;
            case nameof(DataLabelsMaxWidth):
                _baseType.DataLabelsMaxWidth = (double)GetValue(DataLabelsMaxWidthProperty);
                break;
            case nameof(Tag):
                // Tag is typed object, so no cast is needed and any value or null is copied.
                _baseType.Tag = GetValue(TagProperty);
                break;
            case nameof(IsVisible):
                // The last of the value cases. The cases that follow attach command handlers
                // instead of copying values.
                _baseType.IsVisible = (bool)GetValue(IsVisibleProperty);
                break;
            // The first non-null assignment registers the name and subscribes a lambda. Later
            // assignments stop at the Contains check. Example: set A, then B, then null. Only A's
            // change subscribes; events then run B, and after null they run nothing.
            case nameof(PointMeasuredCommand):
                // Stops a second lambda being attached, which would run the command twice for each
                // event.
                if (_setCommands.Contains(nameof(PointMeasuredCommand))) break;
                _setCommands.Add(nameof(PointMeasuredCommand));
                // The lambda captures the wrapper, so the wrapped series keeps a reference to it
                // through this handler.
                _baseType.PointMeasured += (ChartPoint<TModel, TVisual, TLabel> args) =>
                {
                    // For this event, the command parameter is the typed point itself.
                    var parameters = args;

                    // Reads PointMeasuredCommand again at event time and checks CanExecute before
                    // Execute, so a null or disabled command does nothing.
                    if (PointMeasuredCommand is not null && PointMeasuredCommand.CanExecute(parameters))
                        PointMeasuredCommand.Execute(parameters);
                };
                // The handler outlives later reassignments of the command.
                break;
            case nameof(PointCreatedCommand):
                // The same once-only guard, for PointCreatedCommand.
                if (_setCommands.Contains(nameof(PointCreatedCommand))) break;
                _setCommands.Add(nameof(PointCreatedCommand));
                // The handler reads the current PointCreatedCommand when the event fires, and
                // passes the point as the parameter.
                _baseType.PointCreated += (ChartPoint<TModel, TVisual, TLabel> args) =>
                {
                    var parameters = args;

                    if (PointCreatedCommand is not null && PointCreatedCommand.CanExecute(parameters))
                        PointCreatedCommand.Execute(parameters);
                };
                break;
            case nameof(DataPointerDownCommand):
                // The once-only guard for DataPointerDownCommand.
                if (_setCommands.Contains(nameof(DataPointerDownCommand))) break;
                _setCommands.Add(nameof(DataPointerDownCommand));
                // The event supplies the chart view and the typed points that were hit.
                _baseType.DataPointerDown += (IChartView arg0, IEnumerable<ChartPoint<TModel, TVisual, TLabel>> arg1) =>
                {
                    // Both event arguments go to CommandParameters.Create, and its result is what
                    // CanExecute and Execute receive.
                    var parameters = CommandParameters.Create(arg0, arg1);

                    // The command is re-read here, so one subscription serves every command
                    // assigned later.
                    if (DataPointerDownCommand is not null && DataPointerDownCommand.CanExecute(parameters))
                        DataPointerDownCommand.Execute(parameters);
                };
                break;
            case nameof(ChartPointPointerHoverCommand):
                if (_setCommands.Contains(nameof(ChartPointPointerHoverCommand))) break;
                _setCommands.Add(nameof(ChartPointPointerHoverCommand));
                // Hover uses the single-point handler shape: the chart view and one typed point.
                _baseType.ChartPointPointerHover += (IChartView arg0, ChartPoint<TModel, TVisual, TLabel> arg1) =>
                {
                    var parameters = CommandParameters.Create(arg0, arg1);

                    if (ChartPointPointerHoverCommand is not null && ChartPointPointerHoverCommand.CanExecute(parameters))
                        ChartPointPointerHoverCommand.Execute(parameters);
                };
                break;
            case nameof(ChartPointPointerHoverLostCommand):
                if (_setCommands.Contains(nameof(ChartPointPointerHoverLostCommand))) break;
                _setCommands.Add(nameof(ChartPointPointerHoverLostCommand));
                // Hover-lost follows the same pattern, with the chart view and the point that lost
                // hover.
                _baseType.ChartPointPointerHoverLost += (IChartView arg0, ChartPoint<TModel, TVisual, TLabel> arg1) =>
                {
                    var parameters = CommandParameters.Create(arg0, arg1);

                    if (ChartPointPointerHoverLostCommand is not null && ChartPointPointerHoverLostCommand.CanExecute(parameters))
                        ChartPointPointerHoverLostCommand.Execute(parameters);
                };
                break;
            case nameof(ChartPointPointerDownCommand):
                if (_setCommands.Contains(nameof(ChartPointPointerDownCommand))) break;
                _setCommands.Add(nameof(ChartPointPointerDownCommand));
                // Single-point pointer-down follows the same pattern as hover.
                _baseType.ChartPointPointerDown += (IChartView arg0, ChartPoint<TModel, TVisual, TLabel> arg1) =>
                {
                    var parameters = CommandParameters.Create(arg0, arg1);

                    if (ChartPointPointerDownCommand is not null && ChartPointPointerDownCommand.CanExecute(parameters))
                        ChartPointPointerDownCommand.Execute(parameters);
                };
                break;
            // Written as a negated if instead of an early break, with the same effect: the
            // subscription is added once.
            case nameof(PropertyChangedCommand):
                // Checks the set first, so reassigning PropertyChangedCommand never adds a second
                // handler.
                if (!_setCommands.Contains(nameof(PropertyChangedCommand)))
                {
                    _setCommands.Add(nameof(PropertyChangedCommand));
                    // The wrapped series' PropertyChanged supplies the sender as object plus the
                    // standard event args.
                    _baseType.PropertyChanged += (object arg0, PropertyChangedEventArgs arg1) =>
                    {
                        // The sender and the args are combined by CommandParameters.Create for the
                        // command.
                        var parameters = CommandParameters.Create(arg0, arg1);

                        // Uses the same re-read and CanExecute gate as the other command handlers.
                        if (PropertyChangedCommand is not null && PropertyChangedCommand.CanExecute(parameters))
                            PropertyChangedCommand.Execute(parameters);
                    };
                }
                // Leaves the switch after the command case, whether or not a handler was added.
                break;
        }
    }
}
