using System;
using System.Text;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.EntityValidation
{
  /// <summary>
  /// Root of per-field checking. Subclasses define how fields are found, named and read. All
  /// failures are reported through one shared, reused object.
  /// </summary>
  public abstract class EntityValidator<TRecord, TField> where TField : class
  {
    /// <summary>
    /// This single instance is reused for every failure, so a callback must copy Field and Message
    /// if it needs them after it returns. This also means it is not safe to use across threads.
    /// </summary>
    private readonly ValidationFailure<TField> _validationFailure = new ValidationFailure<TField>();
    private readonly ValidatorCollection<TRecord, TField> _vcRoot;

    protected EntityValidator()
    {
      _vcRoot = new ValidatorCollection<TRecord, TField>(this);
    } // end constructor

    protected internal abstract TField ResolveFieldName(string strName);

    protected internal abstract string GetName(TField tField);

    protected internal abstract object GetValue(TRecord tRecord, TField tField);

    public ValidatorCollection<TRecord, TField> Rules
    {
      get { return (_vcRoot); }
    }

    /// <summary>
    /// Adds one line for each failure to sbErrorMessages, which must not be null.
    /// </summary>
    public int Validate(TRecord rObject, StringBuilder sbErrorMessages)
    {
      return (_vcRoot.Validate(rObject, failure => sbErrorMessages.AppendLine(failure.Message)));
    }

    /// <summary>
    /// Runs only the field-level rules for tField against the value supplied, without needing a
    /// record.
    /// </summary>
    public int ValidateDirect(TField tField, object objValue, Action<IValidationFailure<TField>> actOnError)
    {
      int intErrors = 0;

      foreach (EntityFieldValidator<TRecord, TField> validator in _vcRoot.FieldValidators(tField))
      {
        intErrors += validator.Validate(objValue, actOnError);
      }
      return (intErrors);
    } // end method

    public virtual int Validate(TRecord tRecord)
    {
      return (_vcRoot.Validate(tRecord, null));
    } // end method

    public int Validate(TRecord tRecord, Action<IValidationFailure<TField>> actOnError)
    {
      return (_vcRoot.Validate(tRecord, actOnError));
    } // end method

    /// <summary>
    /// Nothing is built or resolved when no callback is given.
    /// </summary>
    internal void ReportFailure(Action<IValidationFailure<TField>> actOnError, string strMessage)
    {
      if (actOnError != null)
      {
        _validationFailure.Update(strMessage);

        actOnError(_validationFailure);
        // The failure is cleared after the callback returns, so its values last only while the
        // callback is running.
        _validationFailure.Clear();
      }
    } // end method

    internal void ReportFailure(Action<IValidationFailure<TField>> actOnError, string strField, string strMessage)
    {
      if (actOnError != null)
      {
        var field = ResolveFieldName(strField);
        _validationFailure.Update(field, strMessage);

        actOnError(_validationFailure);
        _validationFailure.Clear();
      }
    } // end method

    /// <summary>
    /// The message is built from the field's name, so the text depends on GetName.
    /// </summary>
    internal void ReportFailure(Action<IValidationFailure<TField>> actOnError, TField tField,
      IValidationRule validationRule)
    {
      if (actOnError != null)
      {
        string strName = GetName(tField);
        _validationFailure.Update(tField, validationRule.MakeMessage(strName));

        actOnError(_validationFailure);
        _validationFailure.Clear();
      }
    } // end method
  } // end class
} // end namespace
