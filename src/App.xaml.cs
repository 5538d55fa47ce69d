/*
 * Builds the dependency-injection container from the command line and environment, picking the
 * telemetry service by debug mode, with the long-lived services and the main window as singletons
 * and the other windows and their view models as transients. Localization and parent-process
 * monitoring then start from the resolved services. In silent mode the program fetches once and
 * exits without creating a window; otherwise it shows the main window and then fetches off the UI
 * thread. Only a fetch that brings new messages is passed on to the product.
 */
using CommunityToolkit.Mvvm.Messaging;
using MessageCenterUI.Localization;
using MessageCenterUI.Models;
using MessageCenterUI.Services;
using MessageCenterUI.ViewModels;
using MessageCenterUI.Views;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace MessageCenterUI;

/// <summary>
/// Composes the program's classes from the command line, then fetches and shows the messages.
/// </summary>
public partial class App : Application
{
    private ServiceProvider? _services;

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var appConfig = new AppConfig(new CommandLine(e.Args), new SystemConfig());
        var services = new ServiceCollection();
        services.AddSingleton<IAppConfig>(appConfig);
        // Only one of the two telemetry types is registered, so every ITelemetry resolved from
        // this container is the same instance of the chosen type.
        if (appConfig.DebugMode)
        {
            services.AddSingleton<ITelemetry, NullTelemetry>();
        }
        else
        {
            services.AddSingleton<ITelemetry, TelemetryInterop>();
        }
        // Registers the process-wide default messenger, so view models and services resolved here
        // share one message channel.
        services.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);
        services.AddSingleton<IUserIdentityProvider, UserIdentityProvider>();
        services.AddSingleton<IProductCommunicator, ProductCommunicator>();
        services.AddSingleton<ISettingsStorage, SettingsStorage>();
        services.AddSingleton<IMessageStorage, MessageStorage>();
        services.AddSingleton<IMessageFetcher, MessageFetcher>();
        services.AddSingleton<IParentProcessMonitor, ParentProcessMonitor>();
        services.AddSingleton<IWindowManager, WindowManager>();
        services.AddSingleton<MainViewModel>();
        services.AddSingleton<MainWindow>();
        // Transient windows and view models give each opened message, settings or about window its
        // own instance, while MainWindow and MainViewModel stay one per container.
        services.AddTransient<MessageViewModel>();
        services.AddTransient<MessageWindow>();
        services.AddTransient<SettingsViewModel>();
        services.AddTransient<SettingsWindow>();
        services.AddTransient<AboutViewModel>();
        services.AddTransient<AboutWindow>();
        _services = services.BuildServiceProvider();

        // Localization must start before anything reads LocalizedStrings.
        var userIdentityProvider = _services.GetRequiredService<IUserIdentityProvider>();
        new PoLocalizer().InitializeAssembly(userIdentityProvider.GetLocale(), userIdentityProvider.GetProduct());

        // Monitoring starts before the silent-mode branch, so it also runs while a silent fetch is
        // pending.
        _services.GetRequiredService<IParentProcessMonitor>().MonitorParentProcess();

        if (appConfig.SilentMode)
        {
            // The fetch is awaited before Shutdown, so the program exits only after storage and
            // the product notification are done.
            await FetchMessages();
            Shutdown();
            return;
        }

        var mainWindow = _services.GetRequiredService<MainWindow>();
        mainWindow.Icon = new BitmapImage(new Uri(ImageProvider.GetApplicationIcon(userIdentityProvider.GetProduct())));
        mainWindow.Show();
        // The window is shown first, and Task.Run moves the network call off the UI thread so the
        // window stays responsive while messages arrive.
        await Task.Run(FetchMessages);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Disposing the container ends the telemetry session.
        _services?.Dispose();
        base.OnExit(e);
    }

    /// <summary>
    /// Reads _services, which OnStartup assigns before either caller runs, so the null-forgiving
    /// operator holds; an empty result sends nothing to the product.
    /// </summary>
    private async Task FetchMessages()
    {
        var newMessages = await _services!.GetRequiredService<IMessageFetcher>().Fetch();
        if (newMessages.Count > 0)
        {
            _services!.GetRequiredService<IProductCommunicator>().NotifyProductOfNewMessages(newMessages);
        }
    }
}
