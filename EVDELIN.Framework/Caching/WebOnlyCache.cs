/*
 * Wraps the ASP.NET-backed AspNetCache so that cache calls work inside a web request and do
 * nothing elsewhere. The inner cache is created only if an HTTP context exists when the instance
 * is built. Every operation also checks the Enabled flag. Without a context or while disabled,
 * reads return null or empty defaults and writes are dropped.
 */
using System;
using System.Collections;
using System.Web.Caching;
using Spring.Caching;

using EVDELIN.Framework.Logging;

namespace EVDELIN.Framework.Caching
{
    public class WebOnlyCache : AbstractCache, ICache
    {

        /// <summary>
        /// Stays null for an instance built outside a request, and such an instance never starts
        /// caching later, even if Enabled is set.
        /// </summary>
        private AspNetCache aspNetCache;
        private bool enabled = true;

        public WebOnlyCache()
        {
            if(System.Web.HttpContext.Current != null)
            {
                aspNetCache = new AspNetCache();
            }
        }

        /// <summary>
        /// Inserts are silently dropped while caching is disabled or there is no web context.
        /// </summary>
        protected override void DoInsert(object key, object value, TimeSpan timeToLive)
        {
            if (aspNetCache != null && enabled)
            {
                aspNetCache.Insert(key, value, timeToLive);
            }
        }

        public override object Get(object key)
        {
            if(aspNetCache != null && enabled) 
                return aspNetCache.Get(key);
            
            return null;
        }

        public override ICollection Keys
        {
            get
            {
                if (ShouldDoCaching())
                {
                    return aspNetCache.Keys;
                }

                // A fresh empty list rather than null, so callers can enumerate keys without a
                // null check.
                return new ArrayList();
            }
        }

        public override void Remove(object key)
        {
            if (ShouldDoCaching())
            {
                aspNetCache.Remove(key);
            }
        }

        public CacheItemPriority Priority
        {
            get
            {
                if (ShouldDoCaching())
                {
                    return aspNetCache.Priority;
                }
                // Reported when there is no inner cache or caching is off; in that state the
                // setter stores nothing.
                return CacheItemPriority.Normal;
            }
            set
            {
                if (ShouldDoCaching())
                {
                    aspNetCache.Priority = value;
                }
            }
        }

        public bool SlidingExpiration
        {
            get
            {
                return ShouldDoCaching() && aspNetCache.SlidingExpiration;
            }
            set
            {
                if (ShouldDoCaching())
                {
                    aspNetCache.SlidingExpiration = value;
                }
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        private bool ShouldDoCaching()
        {
            return aspNetCache != null && enabled;
        }
    }
}
