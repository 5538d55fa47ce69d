/*
 * Parses startup arguments of the form /name=value or -name=value into nullable properties; an
 * option that never appears leaves its property null. The constructor runs the parse, each
 * argument is tried against the patterns in a fixed order and the first match sets its property, a
 * repeated option overwrites the earlier value, and unmatched arguments are logged and skipped.
 */
using System.Text.RegularExpressions;

namespace MessageCenterUI.Models;

internal class CommandLine
{
    public CommandLine(string[] args)
    {
        Parse(args);
    }

    public string? UserSettingsPath { get; private set; }
    public string? UserIdentityPath { get; private set; }
    public string? SettingsPath { get; private set; }
    public bool? DebugMode { get; private set; }
    public bool? SilentMode { get; private set; }

    private void Parse(string[] args)
    {
        Logging.FSLog(Logger.General, "Parsing command line");

        try
        {
            // Patterns are unanchored and ignore case, so the option may sit anywhere in the
            // argument; the capture takes everything after the equals sign.
            var usersettingsRx = new Regex("[/-]usersettings=(.+)", RegexOptions.IgnoreCase);
            var useridentityRx = new Regex("[/-]useridentity=(.+)", RegexOptions.IgnoreCase);
            var settingsRx = new Regex("[/-]settings=(.+)", RegexOptions.IgnoreCase);
            var debugRx = new Regex("[/-]debug=(.+)", RegexOptions.IgnoreCase);
            var silentRx = new Regex("[/-]silent=(.+)", RegexOptions.IgnoreCase);

            foreach (string arg in args)
            {
                Match? m;
                if ((m = usersettingsRx.Match(arg)).Success)
                {
                    string value = m.Groups[1].Value;
                    // Trim removes quotes only at the ends, so "C:\a b\s.json" keeps its inner
                    // text intact.
                    UserSettingsPath = value.Trim('"');
                    Logging.FSLog(Logger.General, $"{nameof(UserSettingsPath)}={UserSettingsPath}");
                }
                else if ((m = useridentityRx.Match(arg)).Success)
                {
                    string value = m.Groups[1].Value;
                    UserIdentityPath = value.Trim('"');
                    Logging.FSLog(Logger.General, $"{nameof(UserIdentityPath)}={UserIdentityPath}");
                }
                else if ((m = settingsRx.Match(arg)).Success)
                {
                    string value = m.Groups[1].Value;
                    SettingsPath = value.Trim('"');
                    Logging.FSLog(Logger.General, $"{nameof(SettingsPath)}={SettingsPath}");
                }
                else if ((m = debugRx.Match(arg)).Success)
                {
                    string value = m.Groups[1].Value;
                    // Only the exact text 1 after quote removal turns the mode on: /debug=1 and
                    // /debug="1" give true, /debug=true or /debug=01 give false.
                    DebugMode = (value.Trim('"') == "1");
                    Logging.FSLog(Logger.General, $"{nameof(DebugMode)}={DebugMode}");
                }
                else if ((m = silentRx.Match(arg)).Success)
                {
                    string value = m.Groups[1].Value;
                    SilentMode = (value.Trim('"') == "1");
                    Logging.FSLog(Logger.General, $"{nameof(SilentMode)}={SilentMode}");
                }
                else
                {
                    Logging.FSLogWarning(Logger.General, "Skipping invalid arg: {0}", arg);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception stops parsing; properties set by earlier arguments keep their values.
            Logging.FSLogError(Logger.General, "Error parsing command line arguments: {0}", ex);
        }
    }
}
