using System;

namespace WelmeLio.Core.Forms.Windows
{
  /// <summary>
  /// The property being read or written and its value; a GetValue handler sets Value.
  /// </summary>
  public class PropertySpecEventArgs : EventArgs
  {
    public PropertySpecEventArgs(PropertySpec property, object value)
    {
      Property = property;
      Value = value;
    }

    public PropertySpec Property { get; }
    public object Value { get; set; }
  }
}
