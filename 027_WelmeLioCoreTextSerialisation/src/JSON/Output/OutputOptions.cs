/*
 * Settings bag that WriterBase passes to FormatterHelper for every value; WriterFormated also
 * reads Indent as a base indent level added to the depth. All fields are public and mutable.
 */
namespace WelmeLio.Core.Text.Serialisation.JSON.Output
{
  public sealed class OutputOptions
  {
    public int       Indent                = 0;
    public bool      UseFastGuid           = true;
    public bool      SerializeNullValues   = false;
    public bool      UseUTCDateTime        = true;
    public bool      ShowReadOnlyProperties= false;
    public bool      EnableAnonymousTypes  = false;
    public bool      UseExtensions         = true;
    public bool      UseEscapedUnicode     = true;
    public bool      UseValuesOfEnums      = false;
    public bool      DateTimeMilliseconds  = false;
  }
}
