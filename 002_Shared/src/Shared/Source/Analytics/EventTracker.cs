/*
 * Counts events per string key in memory. Increment adds one, and a key never incremented reads as
 * 0. Reset forgets every count. GetEventCountParameter wraps a key's current count in an
 * EventParameter under the given name.
 */
using System.Collections.Generic;

namespace Shared.Source.Analytics
{
    public class EventTracker
    {
        private readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

        public void Reset()
        {
            _counts.Clear();
        }

        public void Increment(string key)
        {
            _counts[key] = GetCount(key) + 1;
        }

        public EventParameter GetEventCountParameter(string key, EventParameter.Name name)
        {
            return new EventParameter(name, GetCount(key));
        }

        private int GetCount(string key)
        {
            return _counts.TryGetValue(key, out var count) ? count : 0;
        }
    }
}
