/*
 * Declares an exception type derived from ApplicationException that carries a message and,
 * optionally, the exception that caused it.
 */
using System;

namespace EVDELIN.Framework.Exceptions
{
    public class EVDELINException : ApplicationException
    {
        public EVDELINException(string message) : base(message) { }
        public EVDELINException(string message, Exception innerException) : base(message, innerException) { }
    }
}
