/*
 * Turns a raw category name into its display text from the localized strings, so the UI can show
 * categories in the current language.
 */
using static MessageCenterUI.Localization.LocalizedStrings;

namespace MessageCenterUI.Services
{
    public class CategoryHelper
    {
        public static string GetLocalizedCategory(string category)
        {
            // Matching is exact and case-sensitive on the English names; any other value,
            // including null, comes back unchanged.
            switch (category)
            {
                case "Announcement":
                    return Category_Announcement;
                case "Events and Conferences":
                    return Category_EventsAndConferences;
                case "Podcasts":
                    return Category_Podcast;
                case "Power Tips":
                    return Category_PowerTips;
                case "Training":
                    return Category_Training;
                case "Updates":
                    return Category_Updates;
                case "What's New":
                    return Category_WhatsNew;
                default:
                    return category;
            }
        }
    }
}
