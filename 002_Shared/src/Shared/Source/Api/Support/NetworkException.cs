/*
 * Exception for transport and response failures, classified by its own ExceptionType; the API
 * classes raise it for unexpected HTTP statuses and unrecognised GraphQL error codes.
 */
using System;
using Shared.Source.Util;

namespace Shared.Source.Api.Support
{
    /// <summary>
    /// Represents an external exception that needs wrapping
    /// </summary>
    public class NetworkException : BaseException
    {
        public NetworkException(string message, ExceptionType errorType, Exception cause = null) : base(message, errorType, cause) { }

        public enum ExceptionType
        {   
            NoNetworkConnection,
            ServerTimeout,
            CertPinningFailure,
            UnexpectedResponse,
            Other,
        }
    }
}
