// Stand-in for Spring.NET's AspNetCache (Spring.NET is not served): a cache over ASP.NET's
// HttpRuntime.Cache whose keys are kept apart from other entries by a prefix of its own.
using System;
using System.Collections;
using System.Web;
using System.Web.Caching;

namespace Spring.Caching
{
    public class AspNetCache : AbstractCache
    {
        private readonly string prefix = "AspNetCache[" + Guid.NewGuid() + "]:";
        private readonly Cache cache = HttpRuntime.Cache;

        public CacheItemPriority Priority { get; set; } = CacheItemPriority.Normal;

        public bool SlidingExpiration { get; set; }

        public override ICollection Keys
        {
            get
            {
                ArrayList keys = new ArrayList();
                foreach (DictionaryEntry entry in cache)
                {
                    string key = (string)entry.Key;
                    if (key.StartsWith(prefix, StringComparison.Ordinal))
                        keys.Add(key.Substring(prefix.Length));
                }
                return keys;
            }
        }

        public override object Get(object key)
        {
            return cache.Get(prefix + key);
        }

        public override void Remove(object key)
        {
            cache.Remove(prefix + key);
        }

        protected override void DoInsert(object key, object value, TimeSpan timeToLive)
        {
            DateTime absoluteExpiration = Cache.NoAbsoluteExpiration;
            TimeSpan slidingExpiration = Cache.NoSlidingExpiration;
            if (timeToLive > TimeSpan.Zero)
            {
                if (SlidingExpiration)
                    slidingExpiration = timeToLive;
                else
                    absoluteExpiration = DateTime.Now.Add(timeToLive);
            }
            cache.Insert(prefix + key, value, null, absoluteExpiration, slidingExpiration, Priority, null);
        }
    }
}
