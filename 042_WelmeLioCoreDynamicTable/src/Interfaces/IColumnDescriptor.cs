using System;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Measurement.Distance.Interface;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  /// <summary>
  /// Represents a column in an report source.
  /// </summary>
  public interface IColumnDescriptor : IComparable
  {

    /// <summary>
    /// Storage type that decides how values of this column are held and formatted.
    /// </summary>
    Column.StorageType ColumnType { get; set; }
    
    /// <summary>
    /// Gets and sets the .Net format to be used when generating output for this
    /// column.
    /// </summary>
    string Format { get; set; }

    /// <summary>
    /// Provides special text that is output in the place of an errored
    /// or null cell.
    /// </summary>
    string NullText { get; set; }

    /// <summary>
    /// Gets and sets whether the column is editable when it is part of a report.
    /// </summary>
    Boolean? ReadOnly { get; set; }

    /// <summary>
    /// Provides a zero relative numbering of the columns giving the index location.
    /// </summary>
    int Ordinal { get; }

    /// <summary>
    /// Gets and sets the width of the column when it is output.
    /// </summary>
    ILength OuputWidth { get; set; }

    /// <summary>
    /// If true then column is sized to be based on the sample string,
    /// text size settings and the device size.
    /// </summary>
    bool AutoWidth { get;} 

    /// <summary>
    /// Gets and sets whether the text of the column may wrap.
    /// </summary>
    Boolean? AllowWrap { get; set; }

    /// <summary>
    /// Used in reports to determine the position of the cell within the column by the
    /// observing application.
    /// </summary>
    Column.HAlignment? Alignment { get; set; }

    /// <summary>
    /// Determines whether the column will be edited on mobile devices using a
    /// simple multi-line text editor.
    /// </summary>
    Boolean? UseTextEditor { get; set; }

    /// <summary>
    /// Gets the units of measurement currently used by the Column.
    /// </summary>
    IDistanceUnit MeasureUnits { get; }
  }
}
