/*
 * Ties an NHibernate session to a using block: construction opens a Spring SessionScope and
 * Dispose closes it.
 */
using System;
using Spring.Data.NHibernate.Support;
using Spring.Threading;
using NHibernate;

namespace EVDELIN.Framework
{
    public class UnitOfWork : IDisposable
    {
        private SessionScope sessionScope;

        static UnitOfWork()
        {
            // Set once per process, before the first scope opens.
            LogicalThreadContext.SetStorage(new HybridContextStorage());
        }

        public UnitOfWork()
        {
            sessionScope = new SessionScope();
        }

        public void Dispose()
        {
            sessionScope.Dispose();
        }

    }

}
