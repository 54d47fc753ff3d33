using System;
using System.Text;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.EntityValidation
{
  /// <summary>
  /// Runs several validators as one unit. All fails if any member fails. Any fails only if every
  /// member fails.
  /// </summary>
  public class EntityGroupValidator<TRecord, TField> : ValidatorCollection<TRecord, TField>
    where TField : class
  {
    public enum Operation
    {
      All,
      Any
    }

    private readonly Operation _opGroup;

    internal EntityGroupValidator(EntityValidator<TRecord, TField> entityValidator, Operation opGroup)
      : base(entityValidator)
    {
      _opGroup = opGroup;
    } // end constructor

    public Operation GroupOperation
    {
      get { return (_opGroup); }
    }

    public override int Validate(TRecord tRecord, Action<IValidationFailure<TField>> actOnError)
    {
      int intErrors = 0;
      // Collects the members' messages into one text, separated by commas. Member failures are not
      // passed to the caller one by one.
      var sbGroupMessage = new StringBuilder();
      int intGroupErrors = 0;
      foreach (IValidator<TRecord, TField> validator in this)
      {
        // Each member adds its own error count. A nested group contributes at most one.
        intGroupErrors += validator.Validate(tRecord, failure =>
        {
          if (sbGroupMessage.Length > 0)
          {
            sbGroupMessage.Append(", ");
          }
          sbGroupMessage.Append(failure.Message);
        });
      }

      if (_opGroup == Operation.All)
      {
        if (intGroupErrors > 0)
        {
          intErrors++;
        }
      }
      else if (intGroupErrors == Count)
      {
        intErrors++;
      }

      // Reports at most one failure, with the member messages in parentheses. For example: "(a,
      // b)".
      if (intErrors > 0)
      {
        sbGroupMessage.Insert(0, "(");
        sbGroupMessage.AppendLine(")");
        Validator.ReportFailure(actOnError, sbGroupMessage.ToString());
      }

      return (intErrors);
    } // end method
  } // end class
} // end namespace
