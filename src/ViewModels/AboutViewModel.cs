using MessageCenterUI.Services;
using CommunityToolkit.Mvvm.Messaging;

namespace MessageCenterUI.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        private readonly IAppConfig _appConfig;

        #region PrivateProperties

        /// <summary>
        /// Both start as empty strings rather than null, so a binding reads empty text until
        /// something assigns them.
        /// </summary>
        private string _version = string.Empty;
        private string _copyright = string.Empty;

        #endregion

        public AboutViewModel(IAppConfig appConfig, ITelemetry telemetry, IMessenger messenger) 
            : base(telemetry, messenger)
        {
            // All three dependencies are rejected when null; the base constructor runs before
            // these checks, so it receives telemetry and messenger unchecked.
            ArgumentNullException.ThrowIfNull(appConfig);
            ArgumentNullException.ThrowIfNull(telemetry);
            ArgumentNullException.ThrowIfNull(messenger);

            _appConfig = appConfig;
        }

        #region PublicProperties

        public string Version
        {
            get => _version;
            set
            {
                if (_version == value)
                {
                    return;
                }

                _version = value;
                OnPropertyChanged();
            }
        }

        public string Copyright
        {
            get => _copyright;
            set
            {
                if (_copyright == value)
                {
                    return;
                }

                _copyright = value;
                OnPropertyChanged();
            }
        }

        #endregion
    }
}
