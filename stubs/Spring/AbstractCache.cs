// Stand-in for Spring.NET's AbstractCache (Spring.NET is not served): the members WebOnlyCache
// and ICache use. Insert hands on to DoInsert; a zero time to live means no expiry.
using System;
using System.Collections;

namespace Spring.Caching
{
    public abstract class AbstractCache
    {
        public int Count
        {
            get { return Keys.Count; }
        }

        public abstract ICollection Keys { get; }

        public void Clear()
        {
            RemoveAll(Keys);
        }

        public abstract object Get(object key);

        public void Insert(object key, object value)
        {
            DoInsert(key, value, TimeSpan.Zero);
        }

        public void Insert(object key, object value, TimeSpan timeToLive)
        {
            DoInsert(key, value, timeToLive);
        }

        protected abstract void DoInsert(object key, object value, TimeSpan timeToLive);

        public abstract void Remove(object key);

        public void RemoveAll(ICollection keys)
        {
            foreach (object key in new ArrayList(keys))
            {
                Remove(key);
            }
        }
    }
}
