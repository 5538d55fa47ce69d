/*
 * Holds user preferences: message categories each with an ignored flag, plus a flag that turns off
 * message notifications. A new instance lists all seven categories as not ignored; a JSON-built
 * one takes the stored list and passes each category name through the localizing helper; Clone
 * builds new category entries so edits to the copy leave the original untouched.
 */
using MessageCenterUI.Localization;
using MessageCenterUI.Services;
using System.Text.Json.Serialization;

namespace MessageCenterUI.Models;

public class Settings : ICloneable
{
    [JsonConstructor]
    public Settings(List<ObservableIgnoredCategory> ignoredCategories, bool disableMessageNotifications)
    {
        IgnoredCategories = ignoredCategories;
        // The passed list is changed in place; each entry's Category is replaced by the helper's
        // result.
        IgnoredCategories.ForEach(ic => ic.Category = SettingsHelper.GetLocalizedSetting(ic.Category));
        DisableMessageNotifications = disableMessageNotifications;
    }

    public Settings()
    {
        IgnoredCategories = GetDefault();
        DisableMessageNotifications = false;
    }

    public List<ObservableIgnoredCategory> IgnoredCategories { get; set; }
    public bool DisableMessageNotifications { get; set; }

    public object Clone()
    {
        return new Settings
        {
            IgnoredCategories = IgnoredCategories.ConvertAll(c => new ObservableIgnoredCategory
            {
                Category = c.Category,
                Ignored = c.Ignored
            }),
            DisableMessageNotifications = DisableMessageNotifications
        };
    }

    /// <summary>
    /// Order here is the order defaults appear in; names come from the localized strings, so they
    /// follow the language active at construction.
    /// </summary>
    private List<ObservableIgnoredCategory> GetDefault()
    {
        return
        [
            new()
            {
                Category = LocalizedStrings.Category_Announcement,
                Ignored = false,
            },
            new()
            {
                Category = LocalizedStrings.Category_EventsAndConferences,
                Ignored = false
            },
            new()
            {
                Category = LocalizedStrings.Category_Podcast,
                Ignored = false
            },
            new()
            {
                Category = LocalizedStrings.Category_PowerTips,
                Ignored = false
            },
            new()
            {
                Category = LocalizedStrings.Category_Training,
                Ignored = false
            },
            new()
            {
                Category = LocalizedStrings.Category_Updates,
                Ignored = false
            },
            new()
            {
                Category = LocalizedStrings.Category_WhatsNew,
                Ignored = false
            },
        ];
    }
}
