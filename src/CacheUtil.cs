/*
 * Keeps every cached object in one static ConcurrentDictionary, keyed by the joined session, query
 * and merchant strings, so reads and writes need no extra locking.
 */
using System.Collections.Concurrent;

namespace FenriTor.Indexus.Common.Handler
{
    /// <summary>
    /// The process-wide, thread-safe cache that searches, itineraries and templates share.
    /// </summary>
    public static class CacheUtil
    {
        private static readonly ConcurrentDictionary<string, object> Items = new ConcurrentDictionary<string, object>();

        public static string CreateCacheKey(string sessionID, string queryID, string merchantID)
        {
            // The parts are joined with "|", so ("s", "q", "") gives "s|q|". A null part counts as
            // empty.
            return string.Join("|", sessionID, queryID, merchantID);
        }

        public static object Get(string key)
        {
            object value;
            return Items.TryGetValue(key, out value) ? value : null;
        }

        public static void Insert(string key, object value)
        {
            Items[key] = value;
        }
    }
}
