using System;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.EntityValidation
{
  /// <summary>
  /// Joins one rule to one field of a record. On a failure, the field and the rule's message are
  /// passed to the owning entity validator.
  /// </summary>
  public class EntityFieldValidator<TRecord, TField> : IValidator<TRecord, TField>
    where TField : class
  {
    private readonly EntityValidator<TRecord, TField> _entityValidator;
    private readonly TField _tField;
    private readonly IValidationRule _validationRule;

    internal EntityFieldValidator(EntityValidator<TRecord, TField> entityValidator, TField tField,
      IValidationRule validationRule)
    {
      _entityValidator = entityValidator;
      _tField = tField;
      _validationRule = validationRule;
    } // end method

    public TField Field
    {
      get { return (_tField); }
    }

    public IValidationRule Rule
    {
      get { return (_validationRule); }
    } // end property

    public int Validate(TRecord tRecord)
    {
      return (Validate(tRecord, null));
    } // end method

    /// <summary>
    /// The value is read from the record through the owning validator, then tested against the
    /// single rule. The result is 0 or 1.
    /// </summary>
    public virtual int Validate(TRecord tRecord, Action<IValidationFailure<TField>> actOnError)
    {
      int intErrors = 0;
      object objValue = _entityValidator.GetValue(tRecord, _tField);
      if (!_validationRule.IsValid(objValue))
      {
        _entityValidator.ReportFailure(actOnError, _tField, _validationRule);
        intErrors++;
      }
      return (intErrors);
    } // end method

    public int Validate(object objField)
    {
      return (Validate(objField, null));
    } // end method

    /// <summary>
    /// Tests a value that was supplied directly, without reading it from a record, but still
    /// reports the failure against this field.
    /// </summary>
    public virtual int Validate(object objField, Action<IValidationFailure<TField>> actOnError)
    {
      int intErrors = 0;

      if (!_validationRule.IsValid(objField))
      {
        _entityValidator.ReportFailure(actOnError, _tField, _validationRule);
        intErrors++;
      }
      return (intErrors);
    } // end method
  } // end class
} // end namespace
