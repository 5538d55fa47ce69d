/*
 * Names the settings keys: one ignore-flag key per message category, seven in all, and a
 * notifications key equal to the Settings.DisableMessageNotifications property name through
 * nameof, so renaming that property changes the key.
 */
using MessageCenterUI.Models;

namespace MessageCenterAPI.Public;

public class SettingsIds
{
    public const string SettingsID_Announcements = "IgnoredCategory_Announcement";
    public const string SettingsID_EventsAndConferences = "IgnoredCategory_EventsandConferences";
    public const string SettingsID_Podcasts = "IgnoredCategory_Podcast";
    public const string SettingsID_PowerTips = "IgnoredCategory_PowerTips";
    public const string SettingsID_Training = "IgnoredCategory_Training";
    public const string SettingsID_Updates = "IgnoredCategory_Updates";
    public const string SettingsID_WhatsNew = "IgnoredCategory_WhatsNew";
    public const string SettingsID_DisableMessageNotifications = nameof(Settings.DisableMessageNotifications);
}
