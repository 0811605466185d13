// Stand-in for Spring.NET's data access exceptions (Spring.NET is not served): the two that
// ExceptionTranslator tells apart, and their common base.
using System;

namespace Spring.Dao
{
    public class DataAccessException : Exception
    {
        public DataAccessException(string message, Exception innerException) : base(message, innerException) { }
    }
}

namespace Spring.Data
{
    public class UncategorizedAdoException : Spring.Dao.DataAccessException
    {
        public UncategorizedAdoException(string message, Exception innerException) : base(message, innerException) { }
    }
}

namespace Spring.Data.NHibernate
{
    public class HibernateOptimisticLockingFailureException : Spring.Dao.DataAccessException
    {
        public HibernateOptimisticLockingFailureException(Type persistentClass, object identifier, Exception innerException)
            : base(string.Format("Object of class [{0}] with identifier [{1}]: optimistic locking failed", persistentClass, identifier), innerException)
        {
            PersistentClass = persistentClass;
            Identifier = identifier;
        }

        public Type PersistentClass { get; private set; }

        public object Identifier { get; private set; }
    }
}
