/*
 * Contract for a key/value cache: lookups, inserts with an optional time-to-live, single and bulk
 * removal, clearing and key listing.
 */
using System;
using System.Collections;

namespace EVDELIN.Framework.Caching
{
    public interface ICache
    {
        int Count { get; }
        ICollection Keys { get; }
        void Clear();
        object Get(object key);
        void Insert(object key, object value);
        void Insert(object key, object value, TimeSpan timeToLive);
        void Remove(object key);
        void RemoveAll(ICollection keys);
    }

}
