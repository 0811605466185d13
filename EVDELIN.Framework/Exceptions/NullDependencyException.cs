/*
 * Exception raised when a required property was left unset. Its text is built each time Message is
 * read, from the property name and the full type name of the object that holds it.
 */
using System;

namespace EVDELIN.Framework.Exceptions
{
    public class NullDependencyException : Exception
    {
        private object dependent;
        private string dependencyName;

        public NullDependencyException(object dependent, string dependencyName)
        {
            this.dependent = dependent;
            this.dependencyName = dependencyName;
        }

        public override string Message
        {
            get
            {
                return string.Format("Property '{0}' is null in {1}.  Is there a Dependency Injection property that needs to be set in the Configuration?", dependencyName, dependent.GetType().FullName);
            }
        }
    }
}
