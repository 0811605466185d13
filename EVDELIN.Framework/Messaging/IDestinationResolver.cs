/*
 * Turns program, component and method names, or a topic, into destination names.
 */
namespace EVDELIN.Framework.Messaging
{
    public interface IDestinationResolver
    {
        string Resolve(string enterpriseProgramId, string componentName, string methodName);
        string Resolve(string topicName);
    }
}
