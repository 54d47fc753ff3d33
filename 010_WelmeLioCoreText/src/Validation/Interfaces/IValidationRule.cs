/*
 * Rule contract: test a value and build a message from an object name; the generic form adds a
 * typed test.
 */
namespace WelmeLio.Core.Text.Validation.Interfaces;

public interface IValidationRule
{
    bool IsValid(object objTest);

    string MakeMessage(string strObjectName);
}

public interface IValidationRule<TRecord> : IValidationRule
{
    bool IsValid(TRecord tRecord);
}
