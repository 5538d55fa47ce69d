using MessageCenterUI.Services;
using MessageCenterUI.ViewModels;
using MessageCenterUI;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using static FSLogging.Logging;
using Messages = MessageCenterUI.ViewModels.Messages;

namespace MessageCenterUI.Views
{
    public partial class SettingsWindow : Window
    {
        private readonly IWindowManager _windowManager;

        public SettingsWindow(
            SettingsViewModel viewModel,
            IMessenger messenger,
            IWindowManager windowManager)
        {
            ArgumentNullException.ThrowIfNull(viewModel);
            ArgumentNullException.ThrowIfNull(messenger);
            ArgumentNullException.ThrowIfNull(windowManager);

            InitializeComponent();
            DataContext = viewModel;
            Messenger = messenger;
            _windowManager = windowManager;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            Messenger.Register<Messages.ErrorMessage>(this, (_, msg) => Receive(msg));

            ViewModel.IsActive = true;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            Messenger.UnregisterAll(this);

            ViewModel.IsActive = false;
        }

        /// <summary>
        /// Gets the messenger from the DI container
        /// </summary>
        private IMessenger Messenger { get; set; }

        /// <summary>
        /// Gets the view model
        /// </summary>
        private SettingsViewModel ViewModel => (SettingsViewModel)DataContext;

        private void Receive(Messages.ErrorMessage msg)
        {
            FSLog(Logger.General, "Error: " + msg.Message);
            MessageBox.Show(msg.Message, Localization.LocalizedStrings.GenericErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// When Ok button is clicked, closes the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkayButton_Click(object sender, RoutedEventArgs e)
        {
            Close();

        }
        /// <summary>
        /// If enter key, apply the settings and close the window
        /// Global key down handler for key press handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Root_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ViewModel?.ApplySettingsCommand?.Execute(null);
                Close();
            }
        }
    }
}
