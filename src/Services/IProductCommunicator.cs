/*
 * Sends new-message, unread-count and settings-change notices to the product and reports its
 * process id.
 */
using MessageCenterUI.Models;

namespace MessageCenterUI.Services;

public interface IProductCommunicator
{
    void NotifyProductOfNewMessages(List<StoredMessage> messages);
    void NotifyProductOfUnreadMessages(int count);
    uint GetProductProcessId();
    void NotifyProductOfSettingsChange(string settingsID, bool value);
}
