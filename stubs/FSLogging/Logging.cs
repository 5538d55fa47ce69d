// Stand-in for the maker's FSLogging library, which no registry serves:
// writes each log line with its level and logger to standard error.
namespace FSLogging;

public static class Logging
{
    public static void FSLog(Enum logger, string message, params object[] args) => Write("INFO", logger, message, args);

    public static void FSLogWarning(Enum logger, string message, params object[] args) => Write("WARNING", logger, message, args);

    public static void FSLogError(Enum logger, string message, params object[] args) => Write("ERROR", logger, message, args);

    // Many messages are interpolated strings that can hold braces: format only when args are given.
    private static void Write(string level, Enum logger, string message, object[] args)
    {
        Console.Error.WriteLine($"{DateTime.Now:O} {level} [{logger}] {(args.Length > 0 ? string.Format(message, args) : message)}");
    }
}
