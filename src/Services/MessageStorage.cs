/*
 * Keeps messages in a JSON file in a subdirectory of the user settings path. Every operation
 * rereads the whole file through GetMessageData and writes it back through WriteMessageData, so
 * the file is the only state shared between calls except _newMessages. Store filters incoming
 * messages by already-received IDs and by ignored categories, then prepends the rest. Changes that
 * affect read state push a fresh unread count to the product communicator. UpdateMessages only
 * raises the event, leaving the timing to callers.
 */
using FSLogging;
using System.IO;
using System.Linq;
using System.Text.Json;
using CommunityToolkit.Mvvm.Messaging;
using MessageCenterUI.Models;

namespace MessageCenterUI.Services
{
    public class MessageStorage : IMessageStorage
    {
        private const string MessageStorageSubdirectory = "MessageCenter";
        private const string MessageDataFilename = "Messages.json";

        /// <summary>
        /// Holds the messages kept by the most recent Store. It is null until Store first runs,
        /// reset to empty at the start of each Store, and trimmed by RevokeMessages.
        /// </summary>
        private List<StoredMessage>? _newMessages = null;
        /// <summary>
        /// Set by each GetMessageData call when the file exists but cannot be read or parsed, and
        /// cleared by the next read that gets past the existence check.
        /// </summary>
        private bool _messageDataUnreadable = false;
        private readonly IAppConfig _appConfig;
        private readonly IProductCommunicator _productCommunicator;
        private readonly ISettingsStorage _settingsStorage;
        private readonly string _storagePath;
        private readonly string _messageDataFile;

        // Cached serializer options
        private static readonly JsonSerializerOptions _readJsonSerializerOptions = new()
        {
            PropertyNameCaseInsensitive = true
        };

        // Cached serializer options
        private static readonly JsonSerializerOptions _writeJsonSerializerOptions = new()
        {
            WriteIndented = true
        };

        public event EventHandler? NewOrRevokeMessagesReceived;

        public MessageStorage(IAppConfig appConfig, ITelemetry telemetry, IMessenger messenger, IProductCommunicator productCommunicator, ISettingsStorage settingsStorage)
        {
            ArgumentNullException.ThrowIfNull(appConfig, nameof(appConfig));
            ArgumentNullException.ThrowIfNull(telemetry, nameof(telemetry));
            ArgumentNullException.ThrowIfNull(messenger, nameof(messenger));

            _appConfig = appConfig;
            // Both paths are fixed at construction, so a later change to the configured settings
            // path does not move the file.
            _storagePath = Path.Combine(_appConfig.UserSettingsPath, MessageStorageSubdirectory);
            _messageDataFile = Path.Combine(_storagePath, MessageDataFilename);
            _productCommunicator = productCommunicator;
            _settingsStorage = settingsStorage;
        }

        public void Store(List<MessageCenterAPI.Public.Message> currentMessages)
        {
            // Exceptions are logged rather than thrown. A failure partway through leaves
            // _newMessages holding whatever was added before it.
            try
            {
                // Initialize the new message list and retrieve the stored messages.
                _newMessages = [];
                var messageData = GetMessageData();

                // Ignore any categories that the user doesn't want to be notified about.
                var ignoredCategories = _settingsStorage.Get().IgnoredCategories.Where(category => category.Ignored).ToList();

                // Add a message to the stored message if it has an ID that hasn't been received.
                foreach (var message in currentMessages.Where(message => !messageData.ReceivedIds.Contains(message.Id)))
                {
                    // Keep track of each received ID of any notification messages that are added to the storage.
                    messageData.ReceivedIds.Add(message.Id);

                    // Ignore any messages with a category that has been ignored.
                    if (!ignoredCategories.Any(category => category.Category.Equals(CategoryHelper.GetLocalizedCategory(message.Category), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // Categories are compared by localized name and ignoring case, because the
                        // settings hold localized names.
                        _newMessages.Add(new StoredMessage(message));
                    }
                }

                // Update the messages storage accordingly.
                if (_newMessages.Count > 0)
                {
                    // Inserting at index 0 puts the newest batch first while keeping the incoming
                    // order within it. ReceivedIds are persisted only through this write, so a
                    // Store that keeps no message leaves the file unchanged.
                    messageData.Messages.InsertRange(0, _newMessages);
                    WriteMessageData(messageData);
                }

                // Posted even when nothing was added, so the product gets a count after every
                // Store that does not throw.
                PostUnreadMessageCount();
            }
            catch (Exception ex)
            {
                Logging.FSLogError(
                    Logger.General,
                    "Error appending messages during local storage: {0}",
                    ex);
            }
        }

        public List<StoredMessage> GetAll()
        {
            // Messages can be null when the file holds a null list, and then an empty list is
            // returned.
            return GetMessageData().Messages ?? [];
        }

        /// <summary>
        /// Writes even when no ID matches and does not post a new unread count. ReceivedIds are
        /// untouched, so Store will not accept a deleted message again.
        /// </summary>
        public void Delete(List<int> ids)
        {
            var messageData = GetMessageData();

            messageData.Messages.RemoveAll(m =>
            {
                return ids.Contains(m.Id);
            });

            WriteMessageData(messageData);
        }

        public void Delete(int id)
        {
            Delete([id]);
        }

        public void MarkAsRead(int id)
        {
            try
            {
                var messageData = GetMessageData();
                // First throws when no message has the ID, and the catch only logs it, so an
                // unknown ID changes nothing.
                var storedMessage = messageData.Messages.First(m => m.Id == id);

                // Writing and posting only on a change avoids rewriting the file for a message
                // that is already read.
                if (!storedMessage.Read)
                {
                    storedMessage.Read = true;
                    WriteMessageData(messageData);
                    PostUnreadMessageCount();
                }
            }
            catch (Exception ex)
            {
                Logging.FSLogError(
                    Logger.General,
                    "Error finding message with specific id: {0}",
                    ex);
            }
        }

        public DateTimeOffset? GetLastCheckTime()
        {
            return GetMessageData().LastCheckTime;
        }

        public void SetLastCheckTime(DateTimeOffset? lastCheckTime)
        {
            var messageData = GetMessageData();

            messageData.LastCheckTime = lastCheckTime;

            WriteMessageData(messageData);
        }

        public string GetUserIdentityHash()
        {
            return GetMessageData().UserIdentityHash;
        }

        public void SetUserIdentityHash(string userIdentityHash)
        {
            var messageData = GetMessageData();

            messageData.UserIdentityHash = userIdentityHash;

            WriteMessageData(messageData);
        }

        public List<StoredMessage> GetNewMessages()
        {
            // Returns the list itself, not a copy, so a later Store or RevokeMessages changes what
            // the caller holds.
            return _newMessages ?? [];
        }

        /// <summary>
        /// A missing file yields empty data that is not marked unreadable, so the first write
        /// creates the file. A file containing JSON null also yields empty data.
        /// </summary>
        private MessageData GetMessageData()
        {
            var messageData = new MessageData();
            _messageDataUnreadable = false;

            if (!File.Exists(_messageDataFile))
            {
                return messageData;
            }

            try
            {
                var json = File.ReadAllText(_messageDataFile);
                messageData = JsonSerializer.Deserialize<MessageData>(json, _readJsonSerializerOptions) ?? new MessageData();
            }
            catch (Exception ex)
            {
                _messageDataUnreadable = true;
                Logging.FSLogError(
                    Logger.General,
                    "Error getting the message data from disk: {0}",
                    ex);
            }

            return messageData;
        }

        private void WriteMessageData(MessageData messageData)
        {
            // Keep a message file that could not be read, rather than overwrite it with the empty data read in its place.
            if (_messageDataUnreadable)
            {
                return;
            }

            try
            {
                var json = JsonSerializer.Serialize(messageData, _writeJsonSerializerOptions);

                // CreateDirectory does nothing when the folder exists, and creates the
                // subdirectory before the first write.
                Directory.CreateDirectory(_storagePath);
                File.WriteAllText(_messageDataFile, json);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(
                    Logger.General,
                    "Error writing message data to file: {0}",
                    ex);
            }
        }

        /// <summary>
        /// Returns true only for IDs found in ReceivedIds, and removing them there lets Store
        /// accept those IDs again. Example: revoking [5, 9] when only 5 was received removes 5 from
        /// the messages, ReceivedIds and the pending batch, then writes, posts the count and
        /// returns true.
        /// </summary>
        public bool RevokeMessages(List<int> revokedMessageIds)
        {
            var messagesRevoked = false;
            var messageData = GetMessageData();

            foreach (var id in revokedMessageIds)
            {
                var revokedMessage = messageData.Messages.Find(m => m.Id == id);

                if (revokedMessage != null)
                {
                    messageData.Messages.Remove(revokedMessage);
                }

                if (messageData.ReceivedIds.Remove(id))
                {
                    var newMessage = _newMessages?.Find(m => m.Id == id);

                    if (newMessage != null)
                    {
                        _newMessages?.Remove(newMessage);
                    }

                    messagesRevoked = true;
                }
            }

            if (messagesRevoked)
            {
                WriteMessageData(messageData);
                PostUnreadMessageCount();
            }

            return messagesRevoked;
        }

        /// <summary>
        /// Raises the event synchronously on the caller's thread. Nothing else in this class raises
        /// it.
        /// </summary>
        public void UpdateMessages()
        {
            NewOrRevokeMessagesReceived?.Invoke(this, EventArgs.Empty);
        }

        private void PostUnreadMessageCount()
        {
            // Counts from a fresh read of the file, so it reflects the last successful write
            // rather than edits held in memory.
            var unreadCount = GetMessageData().Messages.Count(m => !m.Read);

            _productCommunicator.NotifyProductOfUnreadMessages(unreadCount);
        }
    }
}
