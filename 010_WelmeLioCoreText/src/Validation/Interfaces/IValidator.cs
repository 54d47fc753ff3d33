/*
 * Validates an object and returns an int, optionally passing error strings to an Action.
 */
using System;

namespace WelmeLio.Core.Text.Validation.Interfaces;
public interface IValidator
{
    int Validate(object objCheck);
    int Validate(object objCheck, Action<string> actOnError);
}
