using CommunityToolkit.Mvvm.Messaging;
using MessageCenter;
using MessageCenterUI.Localization;
using MessageCenterUI.ViewModels;
using MessageCenterUI.ViewModels.Messages;
using MessageCenterUI.Services;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using FSLogging;
using Logger = MessageCenter.Logger;

namespace MessageCenterUI.Views;

/// <summary>
/// Interaction logic for AboutWindow.xaml
/// </summary>
public partial class AboutWindow : Window
{
    private readonly IWindowManager _windowManager;

    public AboutWindow(AboutViewModel viewModel, IMessenger messenger, IWindowManager windowManager)
    {
        ArgumentNullException.ThrowIfNull(viewModel);
        ArgumentNullException.ThrowIfNull(messenger);
        ArgumentNullException.ThrowIfNull(windowManager);

        this.InitializeComponent();
        DataContext = viewModel;
        Messenger = messenger;
        _windowManager = windowManager ?? throw new ArgumentNullException(nameof(windowManager));

        if (Environment.ProcessPath != null)
        {
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Environment.ProcessPath);
            ViewModel.Version = LocalizedStrings.VersionLabel + fileVersion.FileVersion;
            // LegalCopyright can be null, and it is replaced with an empty string so the binding
            // always gets a string.
            ViewModel.Copyright = fileVersion.LegalCopyright ?? string.Empty;
        }
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);

        // Each time this window is activated, register to listen for messages.
        Messenger.Register<ErrorMessage>(this, (_, msg) => Receive(msg));

        ViewModel.IsActive = true;
    }

    protected override void OnDeactivated(EventArgs e)
    {
        base.OnDeactivated(e);

        // Each time this window is deactivated, deregister for messages.
        Messenger.UnregisterAll(this);

        ViewModel.IsActive = false;
    }

    private IMessenger Messenger { get; set; }

    /// <summary>
    /// The cast assumes DataContext is still the AboutViewModel set in the constructor; assigning
    /// any other object makes every use of ViewModel throw InvalidCastException.
    /// </summary>
    private AboutViewModel ViewModel => (AboutViewModel)DataContext;

    private void Receive(ErrorMessage msg)
    {
        // Each error is both logged and shown modally, so the message box blocks until the user
        // dismisses it.
        Logging.FSLog(Logger.General, $"Error: {msg.Message}");
        MessageBox.Show(msg.Message, LocalizedStrings.GenericErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {

        this.Close();
    }
}
