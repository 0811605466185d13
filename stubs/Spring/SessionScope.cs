// Stand-in for Spring.NET's SessionScope (Spring.NET is not served): opens an NHibernate session
// from a factory built once from the "hibernate-configuration" section of the application's config
// file, keeps it in LogicalThreadContext, and closes it on Dispose.
using System;
using global::NHibernate;
using Spring.Threading;

namespace Spring.Data.NHibernate.Support
{
    public class SessionScope : IDisposable
    {
        public const string SessionSlotName = "Spring.Data.NHibernate.Support.SessionScope.Session";

        private static readonly object factoryLock = new object();
        private static ISessionFactory sessionFactory;

        public SessionScope()
        {
            lock (factoryLock)
            {
                if (sessionFactory == null)
                    sessionFactory = new global::NHibernate.Cfg.Configuration().Configure().BuildSessionFactory();
            }
            LogicalThreadContext.SetData(SessionSlotName, sessionFactory.OpenSession());
        }

        public void Dispose()
        {
            ISession session = (ISession)LogicalThreadContext.GetData(SessionSlotName);
            if (session != null)
                session.Close();
            LogicalThreadContext.FreeNamedDataSlot(SessionSlotName);
        }
    }
}
