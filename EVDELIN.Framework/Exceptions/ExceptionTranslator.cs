/*
 * Maps persistence exceptions to EVDELINException messages a user can read, and keeps the original
 * as the inner exception. The type tests run in order, and the first matching type decides. For
 * the two ADO types the choice then rests on substrings of ex.ToString(), which includes the
 * message, inner exceptions and stack trace. An exception that matches no type, or none of the
 * substrings, comes back as the same instance, so callers can rethrow whatever is returned.
 */
using System;
using Spring.Data;
using Spring.Dao;
using Spring.Data.NHibernate;

namespace EVDELIN.Framework.Exceptions
{
    /// <summary>
    /// Turns known NHibernate and ADO errors into EVDELINException with user-facing text; any
    /// other exception is returned unchanged.
    /// </summary>
    public class ExceptionTranslator
    {
        public static Exception Translate(Exception ex)
        {
            // Optimistic-lock failure: the message names the entity type and id, e.g. "The Order
            // was updated by another user. (ID: 7)".
            if (ex is HibernateOptimisticLockingFailureException)
            {
                HibernateOptimisticLockingFailureException exception = ex as HibernateOptimisticLockingFailureException;
                string newMessage = string.Format("The {0} was updated by another user. (ID: {1})", exception.PersistentClass.Name, exception.Identifier);
                return new EVDELINException(newMessage, ex);
            }
            else if (ex is NHibernate.StaleObjectStateException)
            {
                // Same wording as above, but here the entity is named through EntityName rather
                // than through a class.
                NHibernate.StaleObjectStateException exception = ex as NHibernate.StaleObjectStateException;
                string newMessage = string.Format("The {0} was updated by another user. (ID: {1})", exception.EntityName, exception.Identifier);
                return new EVDELINException(newMessage, ex);
            }
            else if (ex is NHibernate.ObjectNotFoundException)
            {
                NHibernate.ObjectNotFoundException exception = ex as NHibernate.ObjectNotFoundException;
                string newMessage = string.Format("The {0} was not found.  It may have been deleted by another user. (ID: {1})", exception.PersistentClass.Name, exception.Identifier);
                return new EVDELINException(newMessage, ex);
            }
            else if (ex is NHibernate.ADOException)
            {
                // Searches the full text, not just Message, so database error text carried by an
                // inner exception is still recognised.
                if (ex.ToString().Contains("Violation of UNIQUE KEY constraint"))
                    return new EVDELINException("Item already exists.", ex);

                if (ex.ToString().Contains("The DELETE statement conflicted with the REFERENCE constraint"))
                    return new EVDELINException("Item to delete has dependent objects.  Delete those first.",ex);

                if (ex.ToString().Contains("String or binary data would be truncated"))
                    return new EVDELINException("One or more values entered exceeds the allowed length", ex);

                return ex;
            }
            else if (ex is UncategorizedAdoException)
            {
                // Same checks as for ADOException, plus the "SAME TABLE REFERENCE" text, which
                // also gets the dependent-objects message.
                if (ex.ToString().Contains("Violation of UNIQUE KEY constraint"))
                    return new EVDELINException("Item already exists.", ex);

                if (ex.ToString().Contains("The DELETE statement conflicted with the REFERENCE constraint"))
                    return new EVDELINException("Item to delete has dependent objects.  Delete those first.",ex);

                if (ex.ToString().Contains("SAME TABLE REFERENCE"))
                    return new EVDELINException("Item to delete has dependent objects.  Delete those first.", ex);

                if (ex.ToString().Contains("String or binary data would be truncated"))
                    return new EVDELINException("One or more values entered exceeds the allowed length", ex);
                
                return ex;
            }
            else
            {
                // Any other exception passes through unchanged.
                return ex;
            }
        }
    }
}
