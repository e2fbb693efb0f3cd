using System;
using System.Reactive.Subjects;

namespace Shared.Source.Util
{
    /// <summary>
    /// Returns the loading state back to the calling class
    ///
    /// When making an API call, you want to show some kind of loading indicator on
    /// the UI to indicate the user is about to load some data. Example loading states:
    /// - Loading the available plans for a user for dashboard carousel UI
    ///
    /// This class uses reference counting to return an observable to the calling class
    /// indicating whether a data call is currently being made.
    ///
    /// Data calls to the same endpoint that happen sequentially should always return
    /// isLoading as true
    /// </summary>
    public class LoadingStateTracker
    {
        public IObservable<bool> IsLoadingObservable => _isLoadingBehaviorSubject;
        public bool IsLoading { get; private set; }

        private readonly BehaviorSubject<bool> _isLoadingBehaviorSubject;

        /// <summary>
        /// Counts the calls in progress. Each Increment needs a matching Decrement.
        /// </summary>
        private int ReferenceCount;

        public LoadingStateTracker()
        {
            IsLoading = false;
            _isLoadingBehaviorSubject = new BehaviorSubject<bool>(IsLoading);
            ReferenceCount = 0;
        }

        public void Increment()
        {
            ReferenceCount++;

            // Emits true only on the change from not loading, so overlapping calls give a single
            // true.
            if (ReferenceCount > 0 && !IsLoading)
            {
                IsLoading = true;
                _isLoadingBehaviorSubject.OnNext(IsLoading);
            }
        }

        public void Decrement()
        {
            ReferenceCount--;

            // Emits false only when the count is exactly zero. An extra Decrement leaves the count
            // negative, and later Increments must first bring it back above zero.
            if (ReferenceCount == 0 && IsLoading)
            {
                IsLoading = false;
                _isLoadingBehaviorSubject.OnNext(IsLoading);
            }
        }
    }
}
