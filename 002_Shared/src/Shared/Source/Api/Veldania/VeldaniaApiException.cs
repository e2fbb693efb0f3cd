/*
 * Exceptions for GraphQL API outcomes; MaintenanceWindowException adds two server-supplied
 * messages to the base exception data.
 */
using System;
using Shared.Source.Util;

namespace Shared.Source.Api.Veldania
{
    public class VeldaniaApiException : BaseException
    {
        /// <summary>
        /// errorType is typed as Enum, so any enum value is accepted, not only this class's
        /// ExceptionType.
        /// </summary>
        public VeldaniaApiException(string message, Enum errorType, Exception cause = null) : base(message, errorType, cause)
        {
        }

        public enum ExceptionType
        {
            VerifySavingsRateNotAllowed,
            VerifySavingsRateInvalid,
            VerifySavingsRateOther,
            SaveSavingsRateFailed,
            SaveOutlookDataFailed,
            MaintenanceWindow,
        }
    }

    public class MaintenanceWindowException : VeldaniaApiException
    {
        /// <summary>
        /// Set once in the constructor; VeldaniaApi fills these from the error's message_en and
        /// message_es extensions, and either may be null.
        /// </summary>
        public readonly string MessageEn;
        public readonly string MessageEs;

        public MaintenanceWindowException(string message, Enum errorType, Exception cause, string messageEn, string messageEs) : base(message, errorType, cause)
        {
            MessageEn = messageEn;
            MessageEs = messageEs;
        }
    }
}
