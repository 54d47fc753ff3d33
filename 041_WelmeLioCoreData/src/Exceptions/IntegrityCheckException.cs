/*
 * Exception carrying only a message, derived from ApplicationException.
 */
using System;

namespace WelmeLio.Core.Data.Exceptions;

public class IntegrityCheckException(string message) : ApplicationException(message)
{
}
