/*
 * Starts and stops message listening.
 */
namespace EVDELIN.Framework.Messaging
{
    public interface IMessageListenerManager
    {
        void Start();
        void Stop();
    }   
}
