/*
 * Base exception that always takes a message and an inner exception; derived types may pass null
 * for the latter.
 */
using System;

namespace Zentato.Publisher.Application.Exceptions
{
    public class CustomException : Exception
    {
        public CustomException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
