/*
 * Request that carries one message to delete and is answered with a bool.
 */
using MessageCenterUI.Models;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MessageCenterUI.ViewModels.Messages
{
    public class DeleteMessageRequestMessage : RequestMessage<bool>
    {
        public DeleteMessageRequestMessage(ObservableMessage message)
        {
            Message = message;
        }

        public ObservableMessage Message { get; }
    }
}
