/*
 * Contract whose observable reports whether the app should be updated.
 */
using System;

namespace Shared.Source.Util
{
    public interface IAppUpdater
    {
        IObservable<bool> ShouldUpdate();
    }
}
