/*
 * Request without payload whose reply is the message to display.
 */
using MessageCenterUI.Models;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MessageCenterUI.ViewModels.Messages
{
    public class CreateMessageRequestMessage : RequestMessage<ObservableMessage>
    {
        public CreateMessageRequestMessage()
        {
        }
    }
}
