/*
 * Drives MessageFetcher and MessageStorage through TestProgram, whose local server answers each
 * request with the status, messages and revoked ids that the test chooses. The tests cover a first
 * full fetch followed by an incremental one, ignored categories, including a translated category
 * name, a full fetch after the user identity changes, and that a corrupt message file or a server
 * error leaves stored data unchanged. The collection runs serially because the server-address
 * variable and the localizer are process-wide.
 */
using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Web;
using MessageCenterUI.Localization;
using MessageCenterUI.Models;
using static MessageCenterUI.Tests.TestProgram;

namespace MessageCenterUI.Tests;

[Collection(GlobalStateCollection.Name)]
public class FetchTests : IDisposable
{
    private readonly TestProgram _program = new();

    public void Dispose() => _program.Dispose();

    [Fact]
    public async Task FirstFetchStoresNewMessagesThenLaterFetchesAskSinceTheLastCheck()
    {
        var app = _program.Start();
        var heard = 0;
        app.MessageStorage.NewOrRevokeMessagesReceived += (_, _) => heard++;

        var first = await _program.Fetch(app, HttpStatusCode.OK, [], Message(1), Message(2));

        // The first request has no query because no check time has been stored yet.
        Assert.Equal([1, 2], first.Select(m => m.Id));
        Assert.Equal([1, 2], app.MessageStorage.GetAll().Select(m => m.Id));
        Assert.Equal("/messages", _program.Requests[0].Url);
        Assert.Equal("SampleProduct", JsonDocument.Parse(_program.Requests[0].Body).RootElement.GetProperty("Product").GetString());
        Assert.Equal(1, heard);
        // None of the messages is read yet, so the unread count reported to the product equals the
        // number stored.
        Assert.Equal(2, _program.ProductCommunicator.UnreadCounts.Last());

        var lastCheckTime = app.MessageStorage.GetLastCheckTime();
        // The server sends 1 and 2 again with 3; only 3 counts as new, and the request's
        // last_check_time, parsed back with the invariant culture, equals the stored check time.
        var second = await _program.Fetch(app, HttpStatusCode.OK, [], Message(1), Message(2), Message(3));

        Assert.StartsWith("/messages?last_check_time=", _program.Requests[1].Url);
        var since = HttpUtility.ParseQueryString(_program.Requests[1].Url.Split('?')[1])["last_check_time"]!;
        Assert.Equal(lastCheckTime, DateTimeOffset.Parse(since, CultureInfo.InvariantCulture));
        Assert.Equal([3], second.Select(m => m.Id));
        // The newly fetched message goes in front of the stored ones: 3, then 1 and 2 in their
        // earlier order.
        Assert.Equal([3, 1, 2], app.MessageStorage.GetAll().Select(m => m.Id));
        Assert.Equal(2, heard);
        Assert.Equal(3, _program.ProductCommunicator.UnreadCounts.Last());
    }

    [Fact]
    public async Task IgnoredCategoriesAreSkippedAndRevokedMessagesRemoved()
    {
        var app = _program.Start();

        // The sample settings ignore Power Tips.
        var first = await _program.Fetch(app, HttpStatusCode.OK, [], Message(1, "Power Tips"), Message(2, "Training"), Message(3, "Updates"));

        // Message 1, in an ignored category, is left out of both the result and storage.
        Assert.Equal([2, 3], first.Select(m => m.Id));
        Assert.Equal([2, 3], app.MessageStorage.GetAll().Select(m => m.Id));

        // The ignored message's id is remembered, so it is not taken in again.
        var heard = 0;
        app.MessageStorage.NewOrRevokeMessagesReceived += (_, _) => heard++;
        // Revoked id 2 removes message 2 and message 1 stays ignored, so storage keeps only 3, the
        // single event comes from the revocation, and the unread count becomes 1.
        var second = await _program.Fetch(app, HttpStatusCode.OK, [2], Message(1, "Power Tips"), Message(2, "Training"));

        Assert.Empty(second);
        Assert.Equal([3], app.MessageStorage.GetAll().Select(m => m.Id));
        Assert.Equal(1, heard);
        Assert.Equal(1, _program.ProductCommunicator.UnreadCounts.Last());
    }

    [Fact]
    public async Task IgnoredCategoryIsSkippedWhenTheCatalogTranslatesItsName()
    {
        try
        {
            // The German test catalog translates the category "Training" as "Schulung". Without a settings file the
            // settings take the localized names directly, so no other test's catalog is kept in SettingsHelper.
            new PoLocalizer().InitializeAssembly("deu", "SampleProduct");
            var app = _program.Start(settingsPath: Path.Combine(_program.Folder, "NoSettings.json"));
            // The settings hold the localized name, so marking "Schulung" ignored must still drop
            // a message whose category arrives as "Training".
            app.SettingsStorage.Get().IgnoredCategories.Single(c => c.Category == "Schulung").Ignored = true;

            var messages = await _program.Fetch(app, HttpStatusCode.OK, [], Message(1, "Training"), Message(2, "Updates"));

            Assert.Equal([2], messages.Select(m => m.Id));
        }
        finally
        {
            // Resets the localizer to a product without a catalog, so later tests see untranslated
            // strings.
            new PoLocalizer().InitializeAssembly("enu", "NoSuchProduct");
        }
    }

    [Fact]
    public async Task ChangedUserIdentityMakesAFullFetch()
    {
        // Each Start builds new objects on the same folder: the second fetch is already
        // incremental, and the third, with a different locale in the identity, asks for
        // everything; message 1 is already stored, so only 2 is new.
        await _program.Fetch(_program.Start(), HttpStatusCode.OK, [], Message(1));
        await _program.Fetch(_program.Start(), HttpStatusCode.OK, [], Message(1));
        var changed = _program.Start("""{"Product": "SampleProduct", "Locale": "deu"}""");

        var messages = await _program.Fetch(changed, HttpStatusCode.OK, [], Message(1), Message(2));

        Assert.StartsWith("/messages?last_check_time=", _program.Requests[1].Url);
        Assert.Equal("/messages", _program.Requests[2].Url);
        Assert.Equal([2], messages.Select(m => m.Id));
    }

    [Fact]
    public async Task UnreadableMessageFileIsNotOverwritten()
    {
        var app = _program.Start();
        await _program.Fetch(app, HttpStatusCode.OK, [], Message(1));
        var messageDataFile = Path.Combine(_program.Folder, "MessageCenter", "Messages.json");
        // The trailing comma makes the JSON unparsable; the next fetch must leave the file byte
        // for byte as it is.
        var unreadable = File.ReadAllText(messageDataFile) + ",";
        File.WriteAllText(messageDataFile, unreadable);

        await _program.Fetch(app, HttpStatusCode.OK, [], Message(1), Message(2));

        Assert.Equal(unreadable, File.ReadAllText(messageDataFile));
    }

    [Fact]
    public async Task ServerErrorLeavesStorageAsItWas()
    {
        var app = _program.Start();
        await _program.Fetch(app, HttpStatusCode.OK, [], Message(1));
        var lastCheckTime = app.MessageStorage.GetLastCheckTime();

        // A 500 answer carrying a revocation and a new message applies neither, and the stored
        // check time stays unchanged.
        var messages = await _program.Fetch(app, HttpStatusCode.InternalServerError, [1], Message(2));

        Assert.Empty(messages);
        Assert.Equal([1], app.MessageStorage.GetAll().Select(m => m.Id));
        Assert.Equal(lastCheckTime, app.MessageStorage.GetLastCheckTime());
    }
}
