using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation
{
  /// <summary>
  /// An ordered list of rules that are all run against one value. The result is the number of rules
  /// that failed.
  /// </summary>
  public class ValidationRuleCollection : IValidator, IEnumerable<IValidationRule>
  {
    private readonly List<IValidationRule> _lstRules = new List<IValidationRule>();

    public int Count
    {
      get { return (_lstRules.Count); }
    }

    public IValidationRule this[int intIndex]
    {
      get { return (_lstRules[intIndex]); }
    }

    public void Add(IValidationRule ruleAdd)
    {
      _lstRules.Add(ruleAdd);
    }

    public void Remove(IValidationRule ruleRemove)
    {
      _lstRules.Remove(ruleRemove);
    }

    public IEnumerator<IValidationRule> GetEnumerator()
    {
      return (_lstRules.GetEnumerator());
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return (_lstRules.GetEnumerator());
    }

    public int Validate(object objCheck)
    {
      return (Validate(objCheck, null));
    }

    /// <summary>
    /// Every rule is run, even after one fails. actOnError is called once per failing rule, and it
    /// may be null.
    /// </summary>
    public int Validate(object objCheck, Action<string> actOnError)
    {
      int intErrorCount = 0;

      foreach (IValidationRule rule in _lstRules)
      {
        if (!rule.IsValid(objCheck))
        {
          if (actOnError != null)
          {
            // A null value is named "Nothing" in the message, because it has no type whose name
            // could be used.
            string strObjectName = (objCheck != null ? objCheck.GetType().Name : "Nothing");
            actOnError(rule.MakeMessage(strObjectName));
          }
          intErrorCount++;
        }
      }

      return (intErrorCount);
    }
  } // end class
} // end namespace
