/*
 * Extends Message with a Read flag for storage; one constructor matches the serialized shape, the
 * other copies a Message and leaves Read false.
 */
using MessageCenterAPI.Public;
using System.Text.Json.Serialization;

namespace MessageCenterUI.Models;

public class StoredMessage : Message
{
    [JsonConstructor]
    public StoredMessage(int id, DateTimeOffset? date, string category, List<string> tags, string guid, string title, string content, bool read)
    {
        Id = id;
        Date = date;
        Category = category;
        Tags = tags;
        Guid = guid;
        Title = title;
        Content = content;
        Read = read;
    }

    public StoredMessage(Message message)
    {
        Id = message.Id;
        Date = message.Date;
        Category = message.Category;
        // Tags is assigned by reference, so the copy and the source share one list.
        Tags = message.Tags;
        Guid = message.Guid;
        Title = message.Title;
        Content = message.Content;
    }

    public bool Read { get; set; }
}
