/*
 * Exercises MainViewModel, MessageViewModel and SettingsViewModel over TestProgram's services and
 * its shared messenger, with fetches answered by the local server as in FetchTests. The
 * MainViewModel helper turns each RefreshNeeded event into a list reload, standing in for an
 * active MainWindow. The tests cover list order after fetches, search, deletion with undo and when
 * deletions reach storage, opening a message that then counts as read, and applied settings
 * reaching the product and later fetches.
 */
using System.Net;
using MessageCenterUI.ViewModels;
using static MessageCenterUI.Tests.TestProgram;

namespace MessageCenterUI.Tests;

[Collection(GlobalStateCollection.Name)]
public class ViewModelTests : IDisposable
{
    private readonly TestProgram _program = new();

    public void Dispose() => _program.Dispose();

    /// <summary>
    /// The main view model, whose list is reloaded when it asks for it, as MainWindow does while it is active.
    /// </summary>
    private MainViewModel MainViewModel(Started app)
    {
        var viewModel = new MainViewModel(app.AppConfig, app.Telemetry, _program.Messenger, app.MessageStorage);
        // This handler is added before any handler a test adds, and delegates run in the order
        // they were added, so the list is already reloaded when a test's counter runs.
        viewModel.RefreshNeeded += (_, _) => viewModel.RefreshMessagesCommand.Execute(null);
        return viewModel;
    }

    [Fact]
    public async Task MessageListShowsStoredMessagesAndTakesInNewOnes()
    {
        var app = _program.Start();
        await _program.Fetch(app, HttpStatusCode.OK, [], Message(1));
        var viewModel = MainViewModel(app);
        var refreshes = 0;
        viewModel.RefreshNeeded += (_, _) => refreshes++;

        // Message 1 was stored before the view model was created, so the list is filled when the
        // view model is constructed.
        Assert.Equal([1], viewModel.FilteredMessages.Select(m => m.ID));
        Assert.False(viewModel.IsMessageListEmpty);

        await _program.Fetch(app, HttpStatusCode.OK, [], Message(2, title: "Version 1.1 is out"));

        // The new message appears first and unread, and one fetch raises exactly one
        // RefreshNeeded.
        Assert.Equal([2, 1], viewModel.FilteredMessages.Select(m => m.ID));
        Assert.Equal("Version 1.1 is out", viewModel.FilteredMessages[0].Subject);
        Assert.False(viewModel.FilteredMessages[0].Read);
        Assert.Equal(1, refreshes);

        // The selected message stays selected when new messages arrive.
        viewModel.SelectedMessage = viewModel.FilteredMessages[1];
        await _program.Fetch(app, HttpStatusCode.OK, [], Message(3));

        Assert.Equal([3, 2, 1], viewModel.FilteredMessages.Select(m => m.ID));
        // After the reload, message 1 sits at index 2, yet the selection still refers to it.
        Assert.Equal(1, viewModel.SelectedMessage?.ID);
    }

    [Fact]
    public async Task SearchFiltersBySubjectOrCategoryUntilCleared()
    {
        var app = _program.Start();
        await _program.Fetch(app, HttpStatusCode.OK, [], Message(1, "Training", "Free webinar"), Message(2, "Updates", "Version 1.1"));
        var viewModel = MainViewModel(app);

        // Matching ignores case and checks the subject ("WEBINAR" finds "Free webinar") or the
        // category ("updates" finds message 2 by its category, not its subject).
        viewModel.SearchText = "WEBINAR";
        Assert.Equal([1], viewModel.FilteredMessages.Select(m => m.ID));

        viewModel.SearchText = "updates";
        Assert.Equal([2], viewModel.FilteredMessages.Select(m => m.ID));

        viewModel.SearchText = "nothing like it";
        // IsMessageListEmpty follows the filtered list, not storage.
        Assert.True(viewModel.IsMessageListEmpty);

        viewModel.ClearSearchCommand.Execute(null);
        // Clearing the search shows every message again in storage order and empties the search
        // text.
        Assert.Equal([1, 2], viewModel.FilteredMessages.Select(m => m.ID));
        Assert.Equal("", viewModel.SearchText);
    }

    [Fact]
    public async Task DeletedMessagesComeBackOnUndoAndLeaveStorageWhenStored()
    {
        var app = _program.Start();
        await _program.Fetch(app, HttpStatusCode.OK, [], Message(3), Message(2), Message(1));
        var viewModel = MainViewModel(app);

        // Indexes 0 and 2 hold messages 3 and 1; deleting them hides them from the list only.
        viewModel.FilteredMessages[0].IsSelected = true;
        viewModel.FilteredMessages[2].IsSelected = true;
        viewModel.DeleteSelectedMessagesCommand.Execute(null);
        Assert.Equal([2], viewModel.FilteredMessages.Select(m => m.ID));

        viewModel.RestoreRecentlyDeletedMessageCommand.Execute(null);
        Assert.Equal([3, 2, 1], viewModel.FilteredMessages.Select(m => m.ID));

        viewModel.FilteredMessages[1].IsSelected = true;
        viewModel.DeleteSelectedMessagesCommand.Execute(null);
        // Undo brought back 3 and 1, and deleting message 2 still leaves storage untouched.
        Assert.Equal([3, 2, 1], app.MessageStorage.GetAll().Select(m => m.Id));

        viewModel.DeleteStoredMessagesCommand.Execute(null);
        // Storing the pending deletions removes only message 2, the one still deleted.
        Assert.Equal([3, 1], app.MessageStorage.GetAll().Select(m => m.Id));

        // A deleted message that is not stored yet stays out when new messages arrive, and comes back once on undo.
        viewModel.FilteredMessages[0].IsSelected = true;
        viewModel.DeleteSelectedMessagesCommand.Execute(null);
        await _program.Fetch(app, HttpStatusCode.OK, [], Message(4));
        // Message 3 stays hidden after the reload, which adds only message 4.
        Assert.Equal([4, 1], viewModel.FilteredMessages.Select(m => m.ID));

        viewModel.RestoreRecentlyDeletedMessageCommand.Execute(null);
        Assert.Equal([4, 3, 1], viewModel.FilteredMessages.Select(m => m.ID));

        // The message window's delete reaches the list's own item, also one that a search hides and a reload replaced.
        var shownMessage = viewModel.FilteredMessages[2];
        viewModel.SearchText = "Message 4";
        await _program.Fetch(app, HttpStatusCode.OK, [], Message(5));
        viewModel.DeleteMessage(shownMessage);
        viewModel.ClearSearchCommand.Execute(null);
        Assert.Equal([5, 4, 3], viewModel.FilteredMessages.Select(m => m.ID));
    }

    [Fact]
    public async Task OpenedMessageIsTheSelectedOneAndIsMarkedRead()
    {
        var app = _program.Start();
        await _program.Fetch(app, HttpStatusCode.OK, [], Message(1), Message(2));
        Assert.Equal(2, _program.ProductCommunicator.UnreadCounts.Last());
        var viewModel = MainViewModel(app);
        // The view model is activated, and MessageViewModel receives only config, telemetry and
        // the shared messenger, yet shows message 2, the selection made here.
        viewModel.IsActive = true;
        viewModel.SelectedMessage = viewModel.FilteredMessages[1];

        var messageViewModel = new MessageViewModel(app.AppConfig, app.Telemetry, _program.Messenger);

        Assert.Equal(2, messageViewModel.Message.ID);
        Assert.True(messageViewModel.Message.Read);
        // In storage order, message 2 is second and now marked read, so the unread count sent to
        // the product drops from 2 to 1.
        Assert.Equal([false, true], app.MessageStorage.GetAll().Select(m => m.Read));
        Assert.Equal(1, _program.ProductCommunicator.UnreadCounts.Last());
    }

    [Fact]
    public async Task AppliedSettingsReachTheProductAndLaterFetches()
    {
        var app = _program.Start();
        var viewModel = new SettingsViewModel(app.Telemetry, _program.Messenger, app.SettingsStorage);

        // The sample settings ignore Power Tips only.
        Assert.True(viewModel.PowerTips.Ignored);
        viewModel.Training.Ignored = true;
        viewModel.DisableMessageNotifications = true;
        // Changes take effect only on apply; the product hears each changed setting in turn, while
        // Power Tips, left as it was, is not reported.
        viewModel.ApplySettingsCommand.Execute(null);

        Assert.Equal([("IgnoredCategory_Training", true), ("DisableMessageNotifications", true)], _program.ProductCommunicator.SettingsChanges);

        var messages = await _program.Fetch(app, HttpStatusCode.OK, [], Message(1, "Training"), Message(2, "Updates"));
        // The newly ignored Training category also filters the next fetch, leaving only message 2.
        Assert.Equal([2], messages.Select(m => m.Id));
    }
}
