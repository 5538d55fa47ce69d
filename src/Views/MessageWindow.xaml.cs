using MessageCenterUI.Services;
using MessageCenterUI.ViewModels;
using MessageCenterUI;
using Microsoft.Web.WebView2.Core;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using static FSLogging.Logging;
using Messages = MessageCenterUI.ViewModels.Messages;

namespace MessageCenterUI.Views
{
    /// <summary>
    /// Represents the window for displaying full message content
    /// </summary>
    public partial class MessageWindow : Window
    {
        private readonly IWindowManager _windowManager;
        private readonly ITelemetry _telemetryClient;
        private readonly IUserIdentityProvider _userIdentityProvider;
        private readonly Stopwatch _stopwatch;
        private readonly List<string> _clickedLinks;

        public MessageWindow(
            MessageViewModel viewModel,
            IMessenger messenger,
            IWindowManager windowManager,
            ITelemetry telemetryClient,
            IUserIdentityProvider userIdentityProvider)
        {
            ArgumentNullException.ThrowIfNull(viewModel);
            ArgumentNullException.ThrowIfNull(messenger);
            ArgumentNullException.ThrowIfNull(windowManager);
            ArgumentNullException.ThrowIfNull(userIdentityProvider);

            InitializeComponent();
            DataContext = viewModel;
            Messenger = messenger;
            _windowManager = windowManager;
            _telemetryClient = telemetryClient;
            _userIdentityProvider = userIdentityProvider;
            _stopwatch = new Stopwatch();
            _clickedLinks = new List<string>();

            InitializeWebView2();

            _stopwatch.Start();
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
        /// Gets the messenger from the DI container.
        /// </summary>
        private IMessenger Messenger { get; set; }

        /// <summary>
        /// Gets the view model
        /// </summary>
        private MessageViewModel ViewModel => (MessageViewModel)DataContext;

        private void Receive(Messages.ErrorMessage msg)
        {
            FSLog(Logger.General, "Error: " + msg.Message);
            MessageBox.Show(msg.Message, Localization.LocalizedStrings.GenericErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// When click, sends the command to perform the row delete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            var confirmResult = MessageBox.Show(Localization.LocalizedStrings.ConfirmMessageDeleteMessage, Localization.LocalizedStrings.ConfirmMessageDeleteTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (confirmResult == MessageBoxResult.No)
            {
                return;
            }

            var requestMessage = Messenger.Send(new Messages.DeleteMessageRequestMessage(ViewModel.Message));

            if (requestMessage.Response)
            {
                Close();
            }
        }


        private void CloseButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Enter)
            {
                Close();
            }
        }

        /// <summary>
        /// Handles mouse click on close button to close window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Global keydown event to support closing window with the escape key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
            }
        }

        private async Task InitializeWebView2()
        {
            try
            {
                var userDataFolder = Path.Combine(Path.GetTempPath(), "Draviza.MessageCenter");
                var coreWebView2Environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
                await WebView.EnsureCoreWebView2Async(coreWebView2Environment);
            }
            catch (Exception ex)
            {
                var msg = new Messages.ErrorMessage("Error initializing the WebView2: " + ex.Message);
                Receive(msg);
            }

            if (WebView != null && WebView.CoreWebView2 != null)
            {
                WebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                WebView.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
                WebView.CoreWebView2.NavigationStarting += HyperlinkRequestNavigate;
                WebView.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;

                string messageViewTemplateFileName = "MessageCenterMessageViewTemplate.html";
                var filePath = Path.Combine(AppContext.BaseDirectory, messageViewTemplateFileName);
                var htmlContentTemplate = File.ReadAllText(filePath);

                // Replace variables in the html content.
                var htmlContent = htmlContentTemplate.Replace("Content", ViewModel.Message?.Content ?? string.Empty);
                WebView.CoreWebView2.NavigateToString(htmlContent);
            }
        }

        private void CoreWebView2_NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Set focus on message view after the webpage is loaded
            WebView.Focus();
        }

        /// <summary>
        /// Open the web and mail links in the message content that request a new window in the default application.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CoreWebView2_NewWindowRequested(object? sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            try
            {
                if (!IsWebLink(e.Uri))
                {
                    e.Handled = true;
                    return;
                }

                // Make sure we have UseShellExecute to true to support mp3 audio.
                ProcessStartInfo startInfo = new ProcessStartInfo(e.Uri)
                {
                    UseShellExecute = true
                };

                Process.Start(startInfo);
                e.Handled = true;
                _clickedLinks.Add(e.Uri);
            }
            catch (Exception ex)
            {
                FSLog(Logger.General, $"Error trying to open link in default browser: {ex}");
            }
        }

        /// <summary>
        /// Opens user-initiated web and mail links outside of the message view, and mp3 links in the music player.
        /// </summary>
        private void HyperlinkRequestNavigate(object? sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (!e.IsUserInitiated)
            {
                return;
            }

            var regex = new Regex(@"^(https?:\/\/).*\.mp3$", RegexOptions.IgnoreCase);
            var uri = e.Uri;

            // Cancel default navigation to prevent WebView2 from trying to download the file.
            e.Cancel = true;
            _clickedLinks.Add(uri);

            if (!IsWebLink(uri))
            {
                return;
            }

            try
            {
                ProcessStartInfo processStartInfo;

                if (regex.IsMatch(uri))
                {
                    // When opening an mp3 audio, set the file name as wmplayer.exe so it's played using the music player
                    processStartInfo = new ProcessStartInfo
                    {
                        FileName = "wmplayer.exe",
                        Arguments = uri,
                        UseShellExecute = true,
                        Verb = "open"
                    };
                }
                else
                {
                    processStartInfo = new ProcessStartInfo(uri)
                    {
                        UseShellExecute = true
                    };
                }

                Process.Start(processStartInfo);
            }
            catch (Exception ex)
            {
                FSLog(Logger.General, $"Error trying to open link: {ex}");
            }
        }

        /// <summary>
        /// Whether a link of the message content is a web or mail link, which alone are opened outside of the message view.
        /// </summary>
        private static bool IsWebLink(string uri)
        {
            return Uri.TryCreate(uri, UriKind.Absolute, out var link) &&
                (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps || link.Scheme == Uri.UriSchemeMailto);
        }

        /// <summary>
        /// When closing the window, set the focus on the possible parent window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StopTimerAndSubmitTelemetry();
            Owner?.Activate();
        }

        /// <summary>
        /// Stops the timer for how long the message was opened, and sends the telemetry with the statistics
        /// </summary>
        private void StopTimerAndSubmitTelemetry()
        {
            _stopwatch.Stop();

            var subject = ViewModel.Message?.Subject ?? string.Empty;
            var time = _stopwatch.Elapsed.TotalSeconds.ToString() + " seconds";
            var links = string.Join(", ", _clickedLinks);
            var category = ViewModel.Message?.Category ?? string.Empty;
            var locale = _userIdentityProvider.GetLocale();

            _telemetryClient.Submit(TelemetryDataPointName.Engagement, [
                ("MessageOpened", subject),
                ("MessageOpenDuration", time),
                ("LinksClicked", links),
                ("MessageCategory", category),
                ("MessageLocale", locale)]);
        }
    }
}
