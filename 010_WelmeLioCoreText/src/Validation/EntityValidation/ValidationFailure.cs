using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.EntityValidation
{
  /// <summary>
  /// A mutable holder that the entity validator reuses for each failure it reports.
  /// </summary>
  public class ValidationFailure<TField> : IValidationFailure<TField>
  {
    private TField _field;
    private string _strMessage;

    internal ValidationFailure()
    {
      _field = default(TField);
      _strMessage = null;
    } // end method

    public TField Field
    {
      get { return (_field); }
    }

    public string Message
    {
      get { return (_strMessage); }
    }

    internal void Update(string strMessage)
    {
      _field = default(TField);
      _strMessage = strMessage;
    }

    internal void Update(TField field, string strMessage)
    {
      _field = field;
      _strMessage = strMessage;
    }

    /// <summary>
    /// Sets the message to the empty string rather than null, which differs from a newly built
    /// instance.
    /// </summary>
    internal void Clear()
    {
      _field = default(TField);
      _strMessage = string.Empty;
    }
  } // end class
} // end namespace
