using System;

namespace WelmeLio.Core.Text.Validation.Interfaces;

/// <summary>
/// A Validator is like a factory, it stores instances of ValidationRules - which have methods to test
/// and finally create a meaningful message to the caller for end users to see
///
/// Record represents the object we are testing and then calling ruleSet.Validate(x) where X is a record ( so we can build 
/// messages based on it - so when we go to the failure method we have that records id e.t.c )
/// </summary>    
public interface IValidator<TRecord, TField>
{
    /// <summary>
    /// Provide for the client a static way of referring to the field we are testing - for exclusion
    /// </summary>
    TField Field
    {
        get;
    }

    int Validate(TRecord tRecord);
    /// <summary>
    /// actOnError receives each failure together with its field.
    /// </summary>
    int Validate(TRecord tRecord, Action<IValidationFailure<TField>> actOnError);
}
