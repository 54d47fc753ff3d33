using System;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  /// <summary>
  /// A named source of cells that may itself be based on another source.
  /// </summary>
  public interface IReportSource : ICellSource, IDisposable
  {

    /// <summary>
    /// Called when the name changes.
    /// </summary>
    event EventHandler NameChanged;

    /// <summary>
    /// A change of the name raises NameChanged.
    /// </summary>
    string Name { get;}

    /// <summary>
    /// The source this one is based on; it may be null for a base source.
    /// </summary>
    IReportSource Source { get; }
  }
}
