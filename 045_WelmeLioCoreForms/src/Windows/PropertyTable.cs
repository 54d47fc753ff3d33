/*
 * Property bag whose values live in a Hashtable keyed by property name, shared by the string
 * indexer and the get and set events; a name never set reads as null.
 */
namespace WelmeLio.Core.Forms.Windows
{
  public class PropertyTable : PropertyBag
  {
    private System.Collections.Hashtable propValues;

    public PropertyTable()
    {
      this.propValues = new System.Collections.Hashtable();
    }

    public object this[string key]
    {
      get
      {
        return this.propValues[key];
      }
      set
      {
        this.propValues[key] = value;
      }
    }

    protected override void OnGetValue(PropertySpecEventArgs e)
    {
      e.Value = this.propValues[e.Property.Name];

      base.OnGetValue(e);
    }

    protected override void OnSetValue(PropertySpecEventArgs e)
    {
      this.propValues[e.Property.Name] = e.Value;

      base.OnSetValue(e);
    }
  }
}
