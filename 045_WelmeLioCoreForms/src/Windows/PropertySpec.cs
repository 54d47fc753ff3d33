using System;

namespace WelmeLio.Core.Forms.Windows
{
  /// <summary>
  /// Describes one property that a PropertyBag shows: its name, type, category, description and
  /// default value.
  /// </summary>
  public class PropertySpec
  {
    public PropertySpec(string name, Type type)
      : this(name, type, null, null, null)
    {
    }

    public PropertySpec(string name, Type type, string category, string description, object defaultValue)
    {
      Name = name;
      Type = type;
      Category = category;
      Description = description;
      DefaultValue = defaultValue;
    }

    public string Name { get; }
    public Type Type { get; }
    public string Category { get; set; }
    public string Description { get; set; }
    public object DefaultValue { get; set; }
  }
}
