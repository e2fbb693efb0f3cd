/*
 * Defines the auth exception and its category enum, plus a separate enum whose Description texts
 * are the server error codes that AuthApi matches.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Shared.Source.Util;

namespace Shared.Source.Api.Auth
{
    public class AuthException : BaseException
    {
        public AuthException(string message, ExceptionType errorType, Exception cause = null) : base(message, errorType, cause)
        {
        }

        public enum ExceptionType
        {
            InvalidUsernameOrPassword,
            AccountLocked,
            PlanNotAvailable,
            NotAuthenticated,
            InvalidRefreshToken,
            Other,
        }
    }
    
    /// <summary>
    /// AuthApi reads these through GetDescription; only InvalidToken and LockedUser change the
    /// thrown type, and the rest fall back to InvalidUsernameOrPassword.
    /// </summary>
    public enum ErrorTypes
    {
        [Description("invalid_grant")]
        InvalidUsernameOrPassword,
        [Description("AccountLocked")]
        LockedUser,
        [Description("InvalidPlan")]
        PlanNotAvailble,
        [Description("invalid_token")]
        InvalidToken,
        [Description("server_error")]
        Server_Error,
    }
}
