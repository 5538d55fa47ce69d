/*
 * Persists messages and related state: storing, listing, deleting by one or many ids, marking
 * read, revoking, last-check time and identity hash, with an event for new or revoked messages.
 */
using MessageCenterAPI.Public;
using MessageCenterUI.Models;

namespace MessageCenterUI.Services;

public interface IMessageStorage
{
    void Store(List<Message> currentMessages);
    List<StoredMessage> GetAll();
    void Delete(int id);
    void Delete(List<int> ids);
    void MarkAsRead(int id);
    DateTimeOffset? GetLastCheckTime();
    void SetLastCheckTime(DateTimeOffset? lastCheckTime);
    string GetUserIdentityHash();
    void SetUserIdentityHash(string userIdentityHash);
    event EventHandler NewOrRevokeMessagesReceived;
    List<StoredMessage> GetNewMessages();
    bool RevokeMessages(List<int> revokedMessageIds);
    void UpdateMessages();
}
