using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using CommunityToolkit.Mvvm.Messaging;
using MessageCenterAPI.Public;
using MessageCenterUI.Models;
using MessageCenterUI.Services;

namespace MessageCenterUI.Tests;

/// <summary>
/// The program's classes joined as App.OnStartup joins them (in debug mode), on a temporary folder,
/// with the parent product's sample files, against a message server on 127.0.0.1 that the test answers.
/// </summary>
internal sealed class TestProgram : IDisposable
{
    private readonly HttpListener _server = new();
    private readonly EnvironmentVariables _environment;

    public TestProgram()
    {
        var port = FreePort();
        _server.Prefixes.Add($"http://127.0.0.1:{port}/");
        _server.Start();
        _environment = new EnvironmentVariables(("DRAVIZA_MESSAGECENTER_SERVERADDRESS", $"http://127.0.0.1:{port}/messages"));
    }

    public string Folder { get; } = Directory.CreateTempSubdirectory().FullName;
    public RecordingProductCommunicator ProductCommunicator { get; } = new();
    public IMessenger Messenger { get; } = new WeakReferenceMessenger();
    public List<(string Url, string Body)> Requests { get; } = [];

    /// <summary>
    /// Starts the classes anew; the parent product has written the identity file (the sample's, or the one given) before,
    /// and the settings file (the sample's, or none where the path given is missing).
    /// </summary>
    public Started Start(string? userIdentityJson = null, string settingsPath = "ParentProduct/MessageCenterSettings.json")
    {
        var userIdentityPath = Path.Combine(Folder, "UserIdentity.json");
        File.WriteAllText(userIdentityPath, userIdentityJson ?? File.ReadAllText(Path.Combine("ParentProduct", "UserIdentity.json")));

        var appConfig = new AppConfig(new CommandLine([$"/usersettings={Folder}", $"/useridentity={userIdentityPath}", $"/settings={settingsPath}", "/debug=1"]), new SystemConfig());
        var telemetry = new NullTelemetry();
        var userIdentityProvider = new UserIdentityProvider(appConfig);
        var settingsStorage = new SettingsStorage(appConfig, telemetry, ProductCommunicator);
        var messageStorage = new MessageStorage(appConfig, telemetry, Messenger, ProductCommunicator, settingsStorage);
        var messageFetcher = new MessageFetcher(appConfig, telemetry, messageStorage, userIdentityProvider);
        return new Started(appConfig, telemetry, settingsStorage, messageStorage, messageFetcher);
    }

    /// <summary>
    /// Runs a fetch, and answers its request with the status and the messages given.
    /// </summary>
    public async Task<List<StoredMessage>> Fetch(Started program, HttpStatusCode status, int[] revokedMessageIds, params Message[] messages)
    {
        var fetch = program.MessageFetcher.Fetch();
        var context = await _server.GetContextAsync();
        using (var reader = new StreamReader(context.Request.InputStream))
        {
            Requests.Add((context.Request.RawUrl!, await reader.ReadToEndAsync()));
        }

        context.Response.StatusCode = (int)status;
        var body = JsonSerializer.Serialize(new GetMessagesResponse([.. messages], [.. revokedMessageIds]), JsonSerializerOptions.Web);
        await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body));
        context.Response.Close();
        return await fetch;
    }

    public static Message Message(int id, string category = "Training", string title = "") => new()
    {
        Id = id,
        Date = new DateTimeOffset(2026, 12, 1, 0, 0, 0, TimeSpan.Zero).AddDays(id),
        Category = category,
        Title = title == "" ? $"Message {id}" : title,
        Content = $"<p>Content of message {id}</p>",
    };

    public void Dispose()
    {
        _server.Close();
        _environment.Dispose();
        Directory.Delete(Folder, true);
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

internal record Started(IAppConfig AppConfig, ITelemetry Telemetry, ISettingsStorage SettingsStorage, IMessageStorage MessageStorage, IMessageFetcher MessageFetcher);

/// <summary>
/// Stands for the parent product, which hears what ProductCommunicator would post to it.
/// </summary>
internal sealed class RecordingProductCommunicator : IProductCommunicator
{
    public List<int> UnreadCounts { get; } = [];
    public List<(string SettingsId, bool Value)> SettingsChanges { get; } = [];

    public void NotifyProductOfNewMessages(List<StoredMessage> messages)
    {
    }

    public void NotifyProductOfUnreadMessages(int count) => UnreadCounts.Add(count);

    public uint GetProductProcessId() => 0;

    public void NotifyProductOfSettingsChange(string settingsID, bool value) => SettingsChanges.Add((settingsID, value));
}

/// <summary>
/// Sets environment variables, and restores their earlier values when disposed.
/// </summary>
internal sealed class EnvironmentVariables : IDisposable
{
    private readonly List<(string Name, string? Value)> _previous = [];

    public EnvironmentVariables(params (string Name, string? Value)[] variables)
    {
        foreach (var (name, value) in variables)
        {
            _previous.Add((name, Environment.GetEnvironmentVariable(name)));
            Environment.SetEnvironmentVariable(name, value);
        }
    }

    public void Dispose()
    {
        _previous.ForEach(v => Environment.SetEnvironmentVariable(v.Name, v.Value));
    }
}
