/*
 * Handles one incoming text message and returns a bool result.
 */
namespace EVDELIN.Framework.Messaging
{
    public interface IMessageHandler
    {
        bool ReceiveMessage(string message);
    }

}
