using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace WelmeLio.Core.Forms.Windows
{
  /// <summary>
  /// An object whose properties are the PropertySpecs in Properties, so a PropertyGrid can show
  /// them. Values are read and written through OnGetValue and OnSetValue (and the GetValue and
  /// SetValue events); the bag itself stores none.
  /// </summary>
  public class PropertyBag : ICustomTypeDescriptor
  {
    private readonly List<PropertySpec> _lstProperties = new List<PropertySpec>();

    public event PropertySpecEventHandler GetValue;
    public event PropertySpecEventHandler SetValue;

    public List<PropertySpec> Properties
    {
      get { return _lstProperties; }
    }

    protected virtual void OnGetValue(PropertySpecEventArgs e)
    {
      GetValue?.Invoke(this, e);
    }

    protected virtual void OnSetValue(PropertySpecEventArgs e)
    {
      SetValue?.Invoke(this, e);
    }

    #region ICustomTypeDescriptor

    AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
    string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
    string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
    TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
    EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
    PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return null; }
    object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
    EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
    EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
    object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
      return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
    {
      return new PropertyDescriptorCollection(_lstProperties.Select(spec => (PropertyDescriptor)new PropertySpecDescriptor(this, spec)).ToArray());
    }

    #endregion

    private class PropertySpecDescriptor : PropertyDescriptor
    {
      private readonly PropertyBag _bag;
      private readonly PropertySpec _spec;

      public PropertySpecDescriptor(PropertyBag bag, PropertySpec spec)
        : base(spec.Name, new Attribute[] { new CategoryAttribute(spec.Category ?? "Misc"), new DescriptionAttribute(spec.Description ?? string.Empty) })
      {
        _bag = bag;
        _spec = spec;
      }

      public override Type ComponentType { get { return typeof(PropertyBag); } }
      public override bool IsReadOnly { get { return false; } }
      public override Type PropertyType { get { return _spec.Type; } }

      public override bool CanResetValue(object component) { return _spec.DefaultValue != null && !_spec.DefaultValue.Equals(GetValue(component)); }
      public override void ResetValue(object component) { SetValue(component, _spec.DefaultValue); }
      public override bool ShouldSerializeValue(object component) { return CanResetValue(component); }

      public override object GetValue(object component)
      {
        PropertySpecEventArgs e = new PropertySpecEventArgs(_spec, _spec.DefaultValue);
        _bag.OnGetValue(e);
        return e.Value;
      }

      public override void SetValue(object component, object value)
      {
        _bag.OnSetValue(new PropertySpecEventArgs(_spec, value));
      }
    }
  }
}
