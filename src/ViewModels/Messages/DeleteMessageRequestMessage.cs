using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MessageCenterUI.ViewModels.Messages
{
    public class DeleteMessageRequestMessage : RequestMessage<bool>
    {
        public DeleteMessageRequestMessage()
        {
        }
    }
}
