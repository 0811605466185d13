/*
 * Sends a text message to a destination given by name.
 */
namespace EVDELIN.Framework.Messaging
{
    public interface IMessageGateway
    {
        void SendMessage(string destinationName, string message);
    }

}
