/*
 * Resolves configuration values for the message center, each one read afresh on every access.
 * Paths and flags take an environment variable first, then the command-line value, then a built-in
 * default. ServerAddress has no command-line step and falls back to a fixed address.
 */
using System.IO;
using MessageCenterUI.Services;

namespace MessageCenterUI.Models
{
    class AppConfig : IAppConfig
    {
        private readonly CommandLine _commandLine;
        private readonly ISystemConfig _systemConfig;

        public AppConfig(CommandLine commandLine, ISystemConfig systemConfig)
        {
            _commandLine = commandLine;
            _systemConfig = systemConfig;
        }

        /// <summary>
        /// The default lies under the user's roaming application-data folder and ends with a path
        /// separator.
        /// </summary>
        public string UserSettingsPath =>
            _systemConfig.GetEnvvar("DRAVIZA_MESSAGECENTER_USERSETTINGSPATH") ??
            _commandLine.UserSettingsPath ??
            Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), 
            "Freedom Scientific\\JAWS\\2023\\Settings\\");

        public string UserIdentityPath => 
            _systemConfig.GetEnvvar("DRAVIZA_MESSAGECENTER_USERIDENTITYPATH") ?? 
            _commandLine.UserIdentityPath ?? 
            Path.Combine(Path.GetTempPath(), "UserIdentity.json");

        public string SettingsPath => 
            _systemConfig.GetEnvvar("DRAVIZA_MESSAGECENTER_SETTINGSPATH") ??
            _commandLine.SettingsPath ??
            Path.Combine(Path.GetTempPath(), "MessageCenterSettings.json");

        public string ServerAddress => 
            _systemConfig.GetEnvvar("DRAVIZA_MESSAGECENTER_SERVERADDRESS") ?? 
            "https://messagecenter.nordavo.com/messages";

        /// <summary>
        /// A set environment value counts only when it is exactly "1", and any other set value
        /// gives false. Because the non-null result ends the chain, such a value also hides the
        /// command-line flag. Example: with the variable set to "0" and the command line asking for
        /// debug, the result is still false.
        /// </summary>
        public bool DebugMode => 
            _systemConfig.GetEnvvar("DRAVIZA_MESSAGECENTER_DEBUGMODE")?.Equals("1") ?? 
            _commandLine.DebugMode ?? 
            false;

        public bool SilentMode => 
            _systemConfig.GetEnvvar("DRAVIZA_MESSAGECENTER_SILENTMODE")?.Equals("1") ?? 
            _commandLine.SilentMode ?? 
            false;
    }
}
