/*
 * Base for typed exceptions. Message joins the given text and the error enum, so "Load failed"
 * with InvalidBalance reads "Load failed: InvalidBalance".
 */
using System;

namespace Shared.Source.Util
{
    public class BaseException : Exception
    {
        public override string Message { get; }
        public Enum ErrorType { get; }
        public Exception Cause { get; }

        protected BaseException(string message, Enum errorType, Exception cause = null)
        {
            Message = message + ": " + errorType;
            ErrorType = errorType;
            Cause = cause;
        }
    }
}
