/*
 * Pairs a failing field, of the caller's TField type, with a message string.
 */
namespace WelmeLio.Core.Text.Validation.Interfaces;

public interface IValidationFailure<TField>
{
    TField Field
    {
        get;
    }

    string Message
    {
        get;
    }
}
