// Stand-in for the host's SDK: the document a window shows, and the helpers the plug-in uses.
using System.Text.RegularExpressions;

namespace Finkit.ManicTime.Shared
{
    public class DocumentInfo
    {
        public string? DocumentName { get; set; }
        public string? DocumentGroupName { get; set; }
        public string? DocumentType { get; set; }
        public string? Title { get; set; }
    }
}

namespace Finkit.ManicTime.Shared.Logging
{
    // The plug-in names this namespace and calls nothing in it; a namespace needs a type to exist.
    internal static class Logging
    {
    }
}

namespace Finkit.ManicTime.Shared.Helpers
{
    public static class UrlHelper
    {
        // The first absolute http or https address in the text, or null.
        public static Uri? ExtractUrl(string? text)
        {
            var match = Regex.Match(text ?? "", @"https?://\S+", RegexOptions.IgnoreCase);
            return match.Success && Uri.TryCreate(match.Value, UriKind.Absolute, out var url) ? url : null;
        }
    }

    // Keeps at most maxCount entries (none when null), dropping the least recently used first;
    // an entry older than lifeTime is not returned. Safe to use from several threads.
    public class LruCache<TKey, TValue>
    {
        private class Entry
        {
            public required TKey Key;
            public required TValue Value;
            public DateTime Time;
        }

        private readonly object _lock = new();
        private readonly Dictionary<TKey, LinkedListNode<Entry>> _entries;
        private readonly LinkedList<Entry> _used = new(); // most recently used first
        private readonly int? _maxCount;
        private readonly TimeSpan _lifeTime;

        // The plug-in passes null for removed and now and false for renewOnRead; this stand-in has none of those options.
        public LruCache(int? maxCount, TimeSpan lifeTime, IEqualityComparer<TKey>? comparer,
            Action<TKey, TValue>? removed, Func<DateTime>? now, bool renewOnRead)
        {
            _entries = new Dictionary<TKey, LinkedListNode<Entry>>(comparer);
            _maxCount = maxCount;
            _lifeTime = lifeTime;
        }

        public TValue this[TKey key]
        {
            set
            {
                lock (_lock)
                {
                    if (_entries.TryGetValue(key, out var old))
                        Remove(old);
                    _entries[key] = _used.AddFirst(new Entry { Key = key, Value = value, Time = DateTime.UtcNow });
                    if (_entries.Count > _maxCount)
                        Remove(_used.Last!);
                }
            }
        }

        public TValue? GetValueOrDefault(TKey key)
        {
            lock (_lock)
            {
                if (key == null || !_entries.TryGetValue(key, out var node))
                    return default;
                if (IsExpired(node.Value))
                {
                    Remove(node);
                    return default;
                }
                _used.Remove(node);
                _used.AddFirst(node);
                return node.Value.Value;
            }
        }

        public void RemoveExpired()
        {
            lock (_lock)
            {
                foreach (var node in _entries.Values.Where(n => IsExpired(n.Value)).ToList())
                    Remove(node);
            }
        }

        private bool IsExpired(Entry entry) => DateTime.UtcNow - entry.Time > _lifeTime;

        private void Remove(LinkedListNode<Entry> node)
        {
            _entries.Remove(node.Value.Key);
            _used.Remove(node);
        }
    }
}
