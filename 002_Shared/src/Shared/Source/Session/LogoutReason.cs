/*
 * Why a session ended; Default is used when Logout is given no reason.
 */
namespace Shared.Source.Session
{
    public enum LogoutReason
    {
        Default,
        RefreshError,
        BiometricsInvalidated
    }
}
