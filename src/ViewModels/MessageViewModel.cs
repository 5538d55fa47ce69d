/*
 * Holds the message for a detail view, which it gets at construction by sending a
 * CreateMessageRequestMessage over the messenger.
 */
using MessageCenterUI.Models;
using MessageCenterUI.Services;
using MessageCenterUI.ViewModels.Messages;

using CommunityToolkit.Mvvm.Messaging;

namespace MessageCenterUI.ViewModels
{
    public class MessageViewModel : ViewModelBase
    {
        private readonly IAppConfig _appConfig;

        public ObservableMessage Message { get; private set; }

        public MessageViewModel(IAppConfig appConfig, ITelemetry telemetry, IMessenger messenger) : base(telemetry, messenger)
        {
            ArgumentNullException.ThrowIfNull(appConfig);
            ArgumentNullException.ThrowIfNull(telemetry);
            ArgumentNullException.ThrowIfNull(messenger);

            _appConfig = appConfig;

            Initialize();
        }

        private void Initialize()
        {
            // The request converts to its reply, and the toolkit throws when none was given;
            // MainViewModel.Receive replies only while a message is selected.
            Message = Messenger.Send<CreateMessageRequestMessage>();
        }
    }
}
