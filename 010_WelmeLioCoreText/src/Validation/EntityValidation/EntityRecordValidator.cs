using System;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.EntityValidation
{
  /// <summary>
  /// Base class for checks that cover the whole record, not one field. Its Field is always null.
  /// </summary>
  public abstract class EntityRecordValidator<TRecord, TField> : IValidator<TRecord, TField> where TField : class
  {
    private EntityValidator<TRecord, TField> _entityValidator;

    public abstract int Validate(TRecord tRecord, Action<IValidationFailure<TField>> actOnError);

    public TField Field
    {
      get { return (null); }
    }

    public int Validate(TRecord tRecord)
    {
      return (Validate(tRecord, null));
    }

    /// <summary>
    /// Set by the owning collection. When it is null, failures are silently dropped.
    /// </summary>
    internal EntityValidator<TRecord, TField> EntityValidator
    {
      get { return _entityValidator; }
      set { _entityValidator = value; }
    }

    protected void ReportFailure(Action<IValidationFailure<TField>> actOnError, string strMessage)
    {
      if (_entityValidator != null)
      {
        _entityValidator.ReportFailure(actOnError, strMessage);
      }
    }

    /// <summary>
    /// The field name is resolved through the owning validator. For properties, an unknown name
    /// gives a null Field.
    /// </summary>
    protected void ReportFailure(Action<IValidationFailure<TField>> actOnError, string strField, string strMessage)
    {
      if (_entityValidator != null)
      {
        _entityValidator.ReportFailure(actOnError, strField, strMessage);
      }
    }
  } // end class
} // end namespace
