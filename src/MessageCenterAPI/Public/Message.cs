/*
 * Holds one message; strings default to empty and Tags to an empty list, while Date may stay null.
 */
namespace MessageCenterAPI.Public;

public class Message
{
    public int Id { get; set; }
    public DateTimeOffset? Date { get; set; }
    public string Category { get; set; } = string.Empty;
    public List<string> Tags { get; set; } = [];
    public string Guid { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;
}
