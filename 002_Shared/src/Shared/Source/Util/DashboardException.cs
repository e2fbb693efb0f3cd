/*
 * BaseException for dashboard errors; its ExceptionType enum offers InvalidBalance as an error
 * value.
 */
using System;

namespace Shared.Source.Util
{
    public class DashboardException : BaseException
    {
        public enum ExceptionType
        {
            InvalidBalance
        }

        public DashboardException(string message, Enum errorType, Exception cause = null) : base(message, errorType, cause)
        {
        }
    }
}
