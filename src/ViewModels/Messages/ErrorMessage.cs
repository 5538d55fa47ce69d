/*
 * Wraps an error text; construction throws ArgumentException when the text is null or empty.
 */
namespace MessageCenterUI.ViewModels.Messages
{
    internal class ErrorMessage
    {
        public ErrorMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentException("Error message cannot be null or empty.");
            }
            Message = message;
        }

        public string Message { get; init; }
    }
}
