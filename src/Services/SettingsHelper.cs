/*
 * Maps setting IDs to localized display names and back through one static dictionary. Lookup by ID
 * is a key lookup, while lookup by name scans the values. Unknown input in either direction is
 * logged and gives an empty string instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using MessageCenterUI.Localization;
using FSLogging;

namespace MessageCenterUI.Services
{
    public class SettingsHelper
    {
        /// <summary>
        /// Display names must stay distinct, because GetSettingID returns the first key whose value
        /// matches.
        /// </summary>
        private static Dictionary<string, string> _settingsIDtoLocalizedName = new()
        {
            { "IgnoredCategory_Announcement", LocalizedStrings.Category_Announcement },
            { "IgnoredCategory_EventsandConferences", LocalizedStrings.Category_EventsAndConferences },
            { "IgnoredCategory_Podcast", LocalizedStrings.Category_Podcast },
            { "IgnoredCategory_PowerTips", LocalizedStrings.Category_PowerTips },
            { "IgnoredCategory_Training", LocalizedStrings.Category_Training },
            { "IgnoredCategory_Updates", LocalizedStrings.Category_Updates },
            { "IgnoredCategory_WhatsNew", LocalizedStrings.Category_WhatsNew },
            { "DisableMessageNotifications", LocalizedStrings.DisableMessageNotifications}
        };

        public static string GetLocalizedSetting(string settingID)
        {
            if (!_settingsIDtoLocalizedName.TryGetValue(settingID, out var setting))
            {
                Logging.FSLog(Logger.General, "Invalid Message Center setting ID");
                return "";
            }

            return setting;
        }

        public static string GetSettingID(string localizedSetting)
        {
            // With no match, FirstOrDefault yields a default pair whose Key is null, and that is
            // how a miss is detected. The == comparison is ordinal and case-sensitive.
            var setting = _settingsIDtoLocalizedName.FirstOrDefault(s => s.Value == localizedSetting);

            if (setting.Key == null)
            {
                Logging.FSLog(Logger.General, "Invalid Message Center localized setting");
                return "";
            }

            return setting.Key;
        }
    }
}
