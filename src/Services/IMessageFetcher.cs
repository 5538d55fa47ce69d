/*
 * Fetches messages asynchronously, returning them as stored messages with read state.
 */
using MessageCenterUI.Models;

namespace MessageCenterUI.Services;

public interface IMessageFetcher
{
    Task<List<StoredMessage>> Fetch();
}
