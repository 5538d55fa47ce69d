/*
 * Downloads messages from the configured server, keeps them in message storage and returns the
 * ones that storage reports as new. A fetch is incremental, asking only for changes since the
 * stored last check time, when that time and a stored identity hash both exist and the hash
 * matches the current user's. Otherwise it does a full fetch and records the new hash. Revoked IDs
 * are dropped from the download and revoked in storage, and the last check time moves forward only
 * after a successful round trip.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using MessageCenterAPI.Public;
using MessageCenterUI.Models;
using FSLogging;

namespace MessageCenterUI.Services
{
    public class MessageFetcher : IMessageFetcher
    {
        private readonly IAppConfig _appConfig;
        private readonly IMessageStorage _messageStorage;
        private readonly IUserIdentityProvider _userIdentityProvider;

        public MessageFetcher(IAppConfig? appConfig, ITelemetry? telemetry, IMessageStorage messageStorage, IUserIdentityProvider userIdentityProvider)
        {
            ArgumentNullException.ThrowIfNull(appConfig);
            ArgumentNullException.ThrowIfNull(telemetry);
            ArgumentNullException.ThrowIfNull(messageStorage);
            ArgumentNullException.ThrowIfNull(userIdentityProvider);

            _appConfig = appConfig;
            _messageStorage = messageStorage;
            _userIdentityProvider = userIdentityProvider;
           
        }
        public async Task<List<StoredMessage>?> Fetch()
        {
            string serverAddress = _appConfig.ServerAddress;
            string? lastFetchTimeStr = _messageStorage.GetLastCheckTime()?.ToString("O");
            string? oldIdentityHash = _messageStorage.GetUserIdentityHash();
            string newIdentityHash = _userIdentityProvider.GetAsHash();

            bool isIncrementalFetch = !string.IsNullOrEmpty(lastFetchTimeStr) &&
                                      !string.IsNullOrEmpty(oldIdentityHash) &&
                                      oldIdentityHash == newIdentityHash;

            if (isIncrementalFetch)
            {
                // The time is in the round-trip "O" format and is escaped because it holds
                // characters such as ':' and '+'.
                serverAddress += $"?last_check_time={Uri.EscapeDataString(lastFetchTimeStr!)}";
            }

            try
            {
                // The user identity is sent as a JSON body on the GET request.
                var requestMessage = new HttpRequestMessage
                {
                    Method = HttpMethod.Get,
                    RequestUri = new Uri(serverAddress),
                    Content = new StringContent(_userIdentityProvider.GetAsJson(), Encoding.UTF8, "application/json")
                };

                using var client = new HttpClient();
                var response = await client.SendAsync(requestMessage);
                response.EnsureSuccessStatusCode();

                var messagesResponse = await response.Content.ReadFromJsonAsync<GetMessagesResponse>();

                if (messagesResponse == null)
                {
                    return new List<StoredMessage>();
                }

                var messages = messagesResponse.Messages;
                var revokedMessageIds = messagesResponse.RevokedMessageIds;

                if (revokedMessageIds.Any())
                {
                    messages.RemoveAll(message => revokedMessageIds.Contains(message.Id));
                }

                _messageStorage.Store(messages);

                var revocationsProcessed = _messageStorage.RevokeMessages(revokedMessageIds);
                var newMessages = _messageStorage.GetNewMessages();
                // Storage is asked to update its messages when it holds new ones or when a
                // revocation took effect.
                if ((newMessages.Count > 0) | revocationsProcessed)
                {
                    _messageStorage.UpdateMessages();
                }

                // This runs only after the download and storage succeed, so a failure keeps the
                // old check time and the next call asks for the same window again.
                _messageStorage.SetLastCheckTime(DateTimeOffset.UtcNow);
                if (!isIncrementalFetch)
                {
                    _messageStorage.SetUserIdentityHash(newIdentityHash);
                }

                return newMessages;
            }
            catch (Exception ex)
            {
                // Any failure, including a non-success status from EnsureSuccessStatusCode, is
                // logged and returns an empty list instead of throwing.
                Logging.FSLogError(Logger.General, "Error fetching messages: {0}", ex);
                return new List<StoredMessage>();
            }
        }
    }
}
