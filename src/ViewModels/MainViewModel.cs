/*
 * Backs the main message list: it loads messages from storage, filters them by search text, tracks
 * the selected message and supports deleting with undo. _allMessages holds every loaded message,
 * and FilteredMessages is rebuilt from it on each filter pass. A deletion is only pushed onto an
 * undo stack and hidden, and it reaches storage when DeleteStoredMessagesCommand runs. Storage
 * events do not reload the list but raise RefreshNeeded. Receive answers message requests with the
 * selected message and marks it read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using MessageCenterUI.Models;
using MessageCenterUI.Services;
using MessageCenterUI.ViewModels.Messages;

using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using FSLogging;

namespace MessageCenterUI.ViewModels
{
    public class MainViewModel : ViewModelBase, IRecipient<CreateMessageRequestMessage>
    {
        private readonly IAppConfig _appConfig;
        private readonly IMessageStorage _messageStorage;

        /// <summary>
        /// Master list of loaded messages minus pending deletions; filtering and reloads start from
        /// here.
        /// </summary>
        private List<ObservableMessage> _allMessages = [];

        private ObservableCollection<ObservableMessage> _filteredMessages = [];

        private ObservableMessage? _selectedMessage;
        private bool _isMessageListEmpty;

        /// <summary>
        /// Undo stack of deleted batches, one per delete action; a restore pops the newest batch,
        /// and DeleteStoredMessages commits and empties all of them.
        /// </summary>
        private Stack<List<ObservableMessage>> _recentlyDeletedMessages = new();

        private string _searchText = "";

        public MainViewModel(IAppConfig? appConfig, ITelemetry? telemetry, IMessenger? messenger, IMessageStorage messageStorage) : base(telemetry, messenger)
        {
            ArgumentNullException.ThrowIfNull(appConfig);
            ArgumentNullException.ThrowIfNull(telemetry);
            ArgumentNullException.ThrowIfNull(messenger);

            _appConfig = appConfig;
            _messageStorage = messageStorage;

            DeleteSelectedMessagesCommand = new RelayCommand(DeleteSelectedMessages);
            DeleteStoredMessagesCommand = new RelayCommand(DeleteStoredMessages);
            RestoreRecentlyDeletedMessageCommand = new RelayCommand(RestoreRecentlyDeletedMessage);
            SearchTextChangedCommand = new RelayCommand(ApplyFilters);
            ClearSearchCommand = new RelayCommand(ClearSearch);
            RefreshMessagesCommand = new RelayCommand(RefreshMessages);

            Initialize();
        }

        public event EventHandler? RefreshNeeded;

        #region ListView Properties

        public ObservableCollection<ObservableMessage> FilteredMessages
        {
            get => _filteredMessages;
            set => SetProperty(ref _filteredMessages, value);
        }

        public ObservableMessage? SelectedMessage
        {
            get => _selectedMessage;
            set => SetProperty(ref _selectedMessage, value);
        }

        #endregion ListView Properties

        #region Buttons

        public ICommand DeleteSelectedMessagesCommand { get; }
        public ICommand DeleteStoredMessagesCommand { get; }
        public ICommand RestoreRecentlyDeletedMessageCommand { get; }
        public ICommand OpenSettingsCommand { get; }
        #endregion
        #region SearchBox

        public ICommand SearchTextChangedCommand { get; }

        public ICommand ClearSearchCommand { get; }

        public ICommand RefreshMessagesCommand { get; }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // The filters run again on every set, even when the value did not change.
                SetProperty(ref _searchText, value);
                ApplyFilters();
            }
        }

        public bool IsMessageListEmpty
        {
            get => _isMessageListEmpty;
            set
            {
                SetProperty(ref _isMessageListEmpty, value);
            }
        }
        #endregion

        #region Public Methods
        public void UpdateMessages()
        {
            // Leave out the deleted messages that are not stored yet, which an undo brings back.
            var deletedIds = _recentlyDeletedMessages.SelectMany(messages => messages).Select(m => m.ID).ToList();
            // Each reload wraps the stored messages in new ObservableMessage objects, so
            // references kept from before a reload are not items of the new list.
            _allMessages = [.._messageStorage.GetAll().Where(m => !deletedIds.Contains(m.Id)).Select(m => new ObservableMessage(m))];
            ApplyFilters();
        }

        #endregion Public Methods
        private void Initialize()
        {
            Logging.FSLog(Logger.General, "Initializing main window");

            // Have the view reload the messages whenever new or revoked messages arrive.
            _messageStorage.NewOrRevokeMessagesReceived += (s, e) => OnNewMessagesReceived(s, e);

            UpdateMessages();
            SelectedMessage = FilteredMessages.FirstOrDefault();
        }

        // Event handler method that gets called when NewOrRevokeMessagesReceived fires
        private void OnNewMessagesReceived(object? sender, EventArgs e)
        {
            // Nothing is reloaded here, so the list stays as it is until UpdateMessages or
            // RefreshMessages runs.
            RaiseRefreshNeeded();
        }

        #region commands
        private void DeleteSelectedMessages()
        {
            // Where keeps the list order, so the last item of the batch is the lowest checked
            // message on screen.
            var deletedMessages = FilteredMessages.Where(message => message.IsSelected).ToList();
            if (deletedMessages?.Count > 0)
            {
                // The new selection is chosen before the removal because UpdateSelectedMessage
                // needs the batch's index in FilteredMessages; for example, with A, B, C and D
                // shown and A and B checked, C becomes selected.
                bool updatedSelectedMessage = UpdateSelectedMessage(deletedMessages.LastOrDefault());
                _recentlyDeletedMessages.Push(deletedMessages);
                foreach (var deletedMessage in deletedMessages)
                {
                    _allMessages.Remove(deletedMessage);
                    FilteredMessages.Remove(deletedMessage);
                }
                if (!updatedSelectedMessage)
                {
                    // When nothing follows the batch, the last remaining message is selected, or
                    // null if none remain.
                    SelectedMessage = FilteredMessages.LastOrDefault();
                }
            }
            UpdateIsMessageListEmpty();
        }

        private void SearchFilter()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                FilteredMessages = new ObservableCollection<ObservableMessage>(_allMessages);
            }
            else
            {
                // The search text can appear anywhere in the subject or in the localized category,
                // and case is ignored under invariant rules.
                FilteredMessages = new ObservableCollection<ObservableMessage>(_allMessages.Where(message =>
                     message.Subject.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) ||
                     message.LocalizedCategory.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase)));
            }
            // Rebuilding the list also clears every message's checkbox and selects the first
            // match.
            ResetSelection();
            UpdateIsMessageListEmpty();
        }

        private void ResetSelection()
        {
            foreach (var message in _allMessages)
            {
                message.IsSelected = false;
            }
            SelectedMessage = FilteredMessages.FirstOrDefault();
        }

        private void ClearSearch()
        {
            SearchText = string.Empty;
            UpdateIsMessageListEmpty();
        }

        public void ApplyFilters()
        {
            SearchFilter();
        }

        public void DeleteMessage(ObservableMessage? message)
        {
            if (message is null)
            {
                return;
            }

            // Delete the list's own item for the message, which a reload may have put in place of the one given.
            message = _allMessages.FirstOrDefault(m => m.ID == message.ID) ?? message;
            bool updatedSelectedMessage = UpdateSelectedMessage(message);
            FilteredMessages.Remove(message);
            _allMessages.Remove(message);
            // A single deletion is pushed as a one-item batch, so a single undo restores it.
            var deletedMessages = new List<ObservableMessage>() { message };
            _recentlyDeletedMessages.Push(deletedMessages);
            if (!updatedSelectedMessage)
            {
                SelectedMessage = FilteredMessages.LastOrDefault();
            }
            UpdateIsMessageListEmpty();
        }

        /// <summary>
        /// Selects the message that follows the given one in FilteredMessages and returns true. It
        /// returns false and leaves the selection alone for null, for a message not in the list, or
        /// for the last message. For example, deleting the second of three selects the third, and
        /// deleting the third returns false.
        /// </summary>
        private bool UpdateSelectedMessage(ObservableMessage? deletedMessage)
        {
            if (deletedMessage is null)
            {
                return false;
            }
            var messageIndex = FilteredMessages.IndexOf(deletedMessage);
            if (messageIndex == -1)
            {
                return false;
            }
            var nextMessageIndex = messageIndex + 1;
            if (nextMessageIndex < FilteredMessages.Count)
            {
                SelectedMessage = FilteredMessages[nextMessageIndex];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Answers a CreateMessageRequestMessage with the selected message and marks that message
        /// read both on the object and in storage; with nothing selected it gives no reply.
        /// </summary>
        public void Receive(CreateMessageRequestMessage request)
        {
            if (SelectedMessage is not null)
            {
                request.Reply(SelectedMessage);
                SelectedMessage.Read = true;
                _messageStorage.MarkAsRead(SelectedMessage.ID);
            }
        }

        private void RefreshMessages()
        {
            // The selection is kept by ID because UpdateMessages replaces every message object.
            int? selectedMessageId = SelectedMessage?.ID;
            UpdateMessages();
            if (selectedMessageId.HasValue)
            {
                // If that ID is no longer among the filtered messages, SelectedMessage becomes
                // null.
                SelectedMessage = FilteredMessages.FirstOrDefault(n => n.ID == selectedMessageId);
            }
        }

        protected virtual void RaiseRefreshNeeded()
        {
            RefreshNeeded?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateIsMessageListEmpty()
        {
            IsMessageListEmpty = FilteredMessages.Count == 0;
        }

        /// <summary>
        /// Undoes the newest delete batch and does nothing when the stack is empty.
        /// </summary>
        private void RestoreRecentlyDeletedMessage()
        {
            if (_recentlyDeletedMessages.Count == 0)
            {
                return;
            }

            var deletedMessages = _recentlyDeletedMessages.Pop();
            foreach (var deletedMessage in deletedMessages)
            {
                deletedMessage.IsSelected = true;
                _allMessages.Add(deletedMessage);
                FilteredMessages.Add(deletedMessage);
            }

            //Sort all messages
            _allMessages.Sort((message1, message2) => message2.Time.CompareTo(message1.Time));

            //Update FilteredMessagesSource and sort them
            var latestmessages = FilteredMessages.OrderByDescending(s => s.Time).ToList();
            FilteredMessages.Clear();
            FilteredMessages = new ObservableCollection<ObservableMessage>(latestmessages);

            // ApplyFilters rebuilds FilteredMessages from the sorted _allMessages, so restored
            // messages show only if they match the current search.
            ApplyFilters();
            // Select the most recently restored message.
            SelectedMessage = deletedMessages.FirstOrDefault();
        }

        /// <summary>
        /// Commits every pending deletion to storage one batch at a time, which leaves nothing to
        /// undo.
        /// </summary>
        private void DeleteStoredMessages()
        {
            while (_recentlyDeletedMessages.Count != 0)
            {
                var deletedMessages = _recentlyDeletedMessages.Pop();
                var messageIds = deletedMessages.Select(m => m.ID).ToList();
                _messageStorage.Delete(messageIds);
            }
        }
        #endregion commands
    }
}
