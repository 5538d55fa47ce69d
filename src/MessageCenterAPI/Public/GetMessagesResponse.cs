/*
 * Pairs a batch of fetched messages with the ids of revoked messages.
 */
namespace MessageCenterAPI.Public;

public class GetMessagesResponse(List<Message> messages, List<int> revokedMessageIds)
{
    public List<Message> Messages { get; set; } = messages;
    public List<int> RevokedMessageIds { get; set; } = revokedMessageIds;
}
