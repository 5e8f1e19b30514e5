/*
 * Thrown by UltraGrabber.Validate when no path is set; because it derives from
 * ApplicationException, handlers catching that type also catch it.
 */
using System;

namespace GotLyrics
{
    public class ValidationException : ApplicationException
    {
        public ValidationException()
            : base() { }

        public ValidationException(string message)
            : base(message) { }

        public ValidationException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
