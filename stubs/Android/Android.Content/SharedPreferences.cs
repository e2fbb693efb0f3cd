// Stand-in for Android.Content.ISharedPreferences: key/value preferences kept as a JSON file in the device's data directory.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Android.Runtime;
using AndroidStandIn;

namespace Android.Content
{
    public interface ISharedPreferences : IJavaObject
    {
        bool Contains(string key);

        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();

        void Apply();
    }

    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Opened = new Dictionary<string, SharedPreferences>();
        private readonly string _file;
        private readonly JsonObject _values;

        private SharedPreferences(string name)
        {
            _file = "shared_prefs/" + name + ".json";
            _values = Storage.Load(_file);
        }

        internal static void Forget()
        {
            lock (Opened)
            {
                Opened.Clear();
            }
        }

        internal static SharedPreferences Get(string name)
        {
            lock (Opened)
            {
                if (!Opened.TryGetValue(name, out var preferences))
                {
                    preferences = new SharedPreferences(name);
                    Opened[name] = preferences;
                }
                return preferences;
            }
        }

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            lock (_values)
            {
                // Here, as in GetInt and GetString, a value stored as another type gives defValue,
                // while Android throws ClassCastException.
                return _values[key] is JsonValue value && value.TryGetValue(out bool result) ? result : defValue;
            }
        }

        public int GetInt(string key, int defValue)
        {
            lock (_values)
            {
                return _values[key] is JsonValue value && value.TryGetValue(out int result) ? result : defValue;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (_values)
            {
                return _values[key] is JsonValue value && value.TryGetValue(out string result) ? result : defValue;
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _preferences;
            private readonly Dictionary<string, JsonNode> _changes = new Dictionary<string, JsonNode>();

            public Editor(SharedPreferences preferences)
            {
                _preferences = preferences;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, JsonValue.Create(value));

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, JsonValue.Create(value));

            // As on Android, a null string removes the key.
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value == null ? null : JsonValue.Create(value));

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            /// <summary>
            /// The file is written before returning, and true comes back whenever Storage.Save
            /// returns, while Android's Commit returns false when the disk write fails.
            /// </summary>
            public bool Commit()
            {
                lock (_preferences._values)
                {
                    foreach (var change in _changes)
                    {
                        if (change.Value == null)
                        {
                            _preferences._values.Remove(change.Key);
                        }
                        else
                        {
                            _preferences._values[change.Key] = change.Value;
                        }
                    }
                    _changes.Clear();
                    Storage.Save(_preferences._file, _preferences._values);
                }
                return true;
            }

            /// <summary>
            /// Apply writes the file before it returns, while Android updates the values in memory
            /// at once and writes the file in the background.
            /// </summary>
            public void Apply() => Commit();

            private ISharedPreferencesEditor Put(string key, JsonNode value)
            {
                _changes[key] = value;
                return this;
            }
        }
    }
}
