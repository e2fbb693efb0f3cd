/*
 * Converts low-level exceptions from HTTP and GraphQL calls into NetworkException values that
 * carry one of three categories: certificate pinning failure, server timeout or no network
 * connection. Subclasses call one of the two protected wrappers from their catch blocks. Canceled
 * operations have their own method because the only signal available there is an exact message;
 * other failures are sorted by exception type, status or message text. Both wrappers keep the
 * original exception as the inner cause.
 */
using System;
using System.Net;
using System.Net.Http;
using GraphQL.Client.Http;
using Shared.Source.Util;

namespace Shared.Source.Api.Support
{
    public class BaseApi
    {
        /// <summary>
        /// These texts are matched against HttpRequestException and GraphQLHttpException messages
        /// below: the timeout text must match exactly, the no-network text only as a prefix, and
        /// the pinning text anywhere in the message.
        /// </summary>
        private const string AndroidHttpRequestExceptionTimeoutMessage = "timeout";
        private const string AndroidHttpRequestExceptionNoNetworkMessagePrefix = "Failed to connect to";
        private const string GraphQLHttpExceptionUrlNotFoundMessage = "Unexpected HttpResponseMessage with code: NotFound";
        private const string AndroidCertPinningFailureMessage = "Trust anchor for certification path not found";

        // No message returned for iOS timeout or OperationCanceledExceptions.  Check if Pinning exception 
        protected BaseException WrapOperationCanceledException(OperationCanceledException e)
        {
            // Matching is exact and case-sensitive, so any other message, including an empty one,
            // falls to ServerTimeout. For example, a canceled call with no message becomes a
            // timeout, while "Certificate pinning failure: pins mismatch." becomes
            // CertPinningFailure.
            var exceptionType = e.Message switch
            {
                "Certificate pinning failure: no cert at all." => NetworkException.ExceptionType.CertPinningFailure,
                "Certificate pinning failure: no root?" => NetworkException.ExceptionType.CertPinningFailure,
                "Certificate pinning failure: chain error." => NetworkException.ExceptionType.CertPinningFailure,
                "Certificate pinning failure: subject name mismatch." => NetworkException.ExceptionType.CertPinningFailure,
                "Certificate pinning failure: pins mismatch." => NetworkException.ExceptionType.CertPinningFailure,
                "Certificate pinning failure: no pins provided for host" => NetworkException.ExceptionType.CertPinningFailure,
                "Certificate pinning failure: a public key starts with sha256/ or sha1/, followed by a valid base64 string." =>
                    NetworkException.ExceptionType.CertPinningFailure,
                "Certificate pinning failure: invalid client certificate raw data base64 string." =>
                    NetworkException.ExceptionType.CertPinningFailure,
                _ => NetworkException.ExceptionType.ServerTimeout
            };
            return new NetworkException("Error", exceptionType, e);
        }

        // message content varies across implementations
        protected BaseException WrapNetworkException(Exception exception)
        {
            // Arms are tried top to bottom and the first match wins, so the pinning check runs
            // before the timeout and prefix checks. Any exception that matches no earlier arm is
            // reported as NoNetworkConnection, and so is the GraphQL NotFound case.
            var exceptionType = exception switch
            {
                System.Net.Http.HttpRequestException e when e.Message.Contains(AndroidCertPinningFailureMessage) 
                    => NetworkException.ExceptionType.CertPinningFailure,
                
                System.Net.Http.HttpRequestException e when e.Message == AndroidHttpRequestExceptionTimeoutMessage
                    => NetworkException.ExceptionType.ServerTimeout,
                
                System.Net.Http.HttpRequestException e when e.Message.StartsWith(AndroidHttpRequestExceptionNoNetworkMessagePrefix) 
                    => NetworkException.ExceptionType.NoNetworkConnection,
                
                System.Net.WebException e when e.Status == WebExceptionStatus.Timeout
                    => NetworkException.ExceptionType.ServerTimeout,
                System.Net.WebException e when e.Status == WebExceptionStatus.ConnectFailure
                    => NetworkException.ExceptionType.NoNetworkConnection,
                GraphQLHttpException e when e.Message == GraphQLHttpExceptionUrlNotFoundMessage
                    => NetworkException.ExceptionType.NoNetworkConnection,

                _
                    => NetworkException.ExceptionType.NoNetworkConnection,
            };
            return new NetworkException("Error", exceptionType, exception);
        }
    }
}
