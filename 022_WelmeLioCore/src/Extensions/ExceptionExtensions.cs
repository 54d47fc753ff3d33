using System;

namespace WelmeLio.Core.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The innermost exception: the one that started the chain.
        /// </summary>
        public static Exception GetInnerException(this Exception exception)
        {
            while (exception?.InnerException != null)
                exception = exception.InnerException;
            return exception;
        }
    }
}
