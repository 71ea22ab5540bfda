/*
 * Wraps an enum error code in an exception whose message is the code's name, and keeps both the
 * code and any inner exception as properties.
 */
using System;

namespace Zentato.Publisher.Application.Exceptions
{
    public class CustomException<T> : CustomException where T : Enum, IConvertible
    {
        public T ErrorCode { get; private set; }
        public Exception Exception { get; }
        public CustomException(T errorCode, Exception exception = null) : base(errorCode.ToString(), exception)
        {
            if (!typeof(T).IsEnum)
                throw new ArgumentException("Not an enum");

            this.ErrorCode = errorCode;
            Exception = exception;
        }
    }
}
