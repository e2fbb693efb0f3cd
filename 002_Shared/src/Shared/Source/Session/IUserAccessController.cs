/*
 * Contract for the login session. Login and Refresh report completion as observables, Logout
 * publishes its reason on UserHasBeenLoggedOutEvent, and app background and foreground changes are
 * passed in. ExecuteWithRefreshAndRetry wraps async calls.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Shared.Source.Session
{
    public interface IUserAccessController
    {
        bool ShouldRememberUserName { get; set; }

        string UserName { get; }

        IObservable<LogoutReason> UserHasBeenLoggedOutEvent { get; }

        IObservable<Unit> Login(string username, string password);

        void Logout(LogoutReason logoutReason = LogoutReason.Default);

        void ClearRefreshErrorEvent();

        IObservable<Unit> Refresh(string refreshToken);

        void AppDidBackground();

        void AppDidForeground();

        IObservable<T> ExecuteWithRefreshAndRetry<T>(Func<Task<T>> method);

        void SetShouldRememberUsername(bool shouldRemember);
    }
}
