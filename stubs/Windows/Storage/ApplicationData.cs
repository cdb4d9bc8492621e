// Stand-in for Windows.Storage.ApplicationData of the Windows Runtime (absent off Windows).
// LocalFolder is the folder named by the IGCC_LOCAL_FOLDER environment variable, by default
// <LocalApplicationData>/IGCC/LocalState; LocalSettings.Values persist as settings.json in that
// folder, so that the UI-app stand-in and the tray share them.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        private static readonly Lazy<ApplicationData> current = new Lazy<ApplicationData>(() => new ApplicationData());

        public static ApplicationData Current => current.Value;

        public StorageFolder LocalFolder { get; }

        public ApplicationDataContainer LocalSettings { get; }

        private ApplicationData()
        {
            var path = Environment.GetEnvironmentVariable("IGCC_LOCAL_FOLDER");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IGCC", "LocalState");
            Directory.CreateDirectory(path);
            LocalFolder = new StorageFolder(path);
            LocalSettings = new ApplicationDataContainer(Path.Combine(path, "settings.json"));
        }
    }

    public sealed class ApplicationDataContainer
    {
        public IDictionary<string, object> Values { get; }

        internal ApplicationDataContainer(string file)
        {
            Values = new PersistedValues(file);
        }
    }

    /// <summary>A dictionary that is read from and written back to one JSON file on each access.</summary>
    internal sealed class PersistedValues : IDictionary<string, object>
    {
        private readonly string file;

        public PersistedValues(string file) { this.file = file; }

        private Dictionary<string, object> Load()
        {
            lock (this)
            {
                try
                {
                    if (File.Exists(file))
                        return JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) ?? new Dictionary<string, object>();
                }
                catch (Exception) { }
                return new Dictionary<string, object>();
            }
        }

        private void Change(Action<Dictionary<string, object>> change)
        {
            lock (this)
            {
                var values = Load();
                change(values);
                File.WriteAllText(file, JsonConvert.SerializeObject(values));
            }
        }

        public object this[string key]
        {
            // The value comes back from JSON, so a stored int is returned as a long, where Windows
            // settings give back the type that was stored.
            get => Load()[key];
            // Takes any object Json.NET can serialize, with no type check, where Windows settings
            // take only Windows Runtime value types; each set rewrites the whole file.
            set => Change(v => v[key] = value);
        }

        public ICollection<string> Keys => Load().Keys;
        public ICollection<object> Values => Load().Values;
        public int Count => Load().Count;
        public bool IsReadOnly => false;
        public void Add(string key, object value) => Change(v => v.Add(key, value));
        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        public void Clear() => Change(v => v.Clear());
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)Load()).Contains(item);
        public bool ContainsKey(string key) => Load().ContainsKey(key);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)Load()).CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => Load().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public bool Remove(string key) { var removed = false; Change(v => removed = v.Remove(key)); return removed; }
        public bool Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public bool TryGetValue(string key, out object value) => Load().TryGetValue(key, out value);
    }
}
