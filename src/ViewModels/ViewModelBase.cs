/*
 * Common base that hands the messenger to ObservableRecipient and keeps the telemetry, which may
 * be null.
 */
using MessageCenterUI.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace MessageCenterUI.ViewModels
{
    public abstract class ViewModelBase : ObservableRecipient
    {
        public ViewModelBase(ITelemetry? telemetry, IMessenger? messenger) : base(messenger)
        {
            Telemetry = telemetry;
        }

        public ITelemetry? Telemetry { get; protected set; }

    }
}
