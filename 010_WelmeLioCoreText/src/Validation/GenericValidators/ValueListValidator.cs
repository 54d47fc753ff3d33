using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.GenericValidators
{
  /// <summary>
  /// Checks that a value is one of the entries in the source list. If bNot is set, the check is
  /// reversed. strName is used only in the message.
  /// </summary>
  public class ValueListValidator<T> : IValidationRule
  {
    private readonly bool _bAllowEmpty;
    private readonly bool _bNot;
    private readonly IValueListContainer<T> _lkcSource;
    private readonly string _strName;

    public ValueListValidator(IValueListContainer<T> tValue, string strName)
      : this(tValue, strName, false, false)
    {
    }

    public ValueListValidator(IValueListContainer<T> tValue, string strName, bool bAllowEmpty)
      : this(tValue, strName, bAllowEmpty, false)
    {
    } // end method

    public ValueListValidator(IValueListContainer<T> tValue, string strName, bool bAllowEmpty, bool bNot)
    {
      _lkcSource = tValue;
      _strName = strName;
      _bAllowEmpty = bAllowEmpty;
      _bNot = bNot;
    }

    /// <summary>
    /// Empty values, as defined by NotEmptyValidator, are decided by bAllowEmpty without looking up
    /// the list.
    /// </summary>
    public static bool Validate(T tTest, IValueListContainer<T> lkcSource, bool bAllowEmpty, bool bNot)
    {
      // With or without bNot, an empty value passes only when empties are allowed.
      if (GenericValidators.NotEmptyValidator.IsEmpty(tTest))
      {
        return (bAllowEmpty);
      }
      bool bResult = lkcSource.Contains(tTest);

      if (!bNot)
      {
        return (bResult);
      }

      return (!bResult);
    } // end method

    /// <summary>
    /// The cast throws when the value is not of type T.
    /// </summary>
    public bool IsValid(object objTest)
    {
      return (Validate((T) objTest, _lkcSource, _bAllowEmpty, _bNot));
    }

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " is" + (_bNot ? string.Empty : " not") + " a valid " + _strName);
    } // end method
  } // end class
} // end namespace
