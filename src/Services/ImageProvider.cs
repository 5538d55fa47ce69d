/*
 * Builds WPF pack URIs for icon images embedded under Views/Images in the MessageCenterUI
 * assembly. One method picks a product icon and the other a category icon, and each adds the
 * chosen relative path to the shared pack prefix. Unknown inputs get a default image instead of
 * failing.
 */
namespace MessageCenterUI.Services
{
    public class ImageProvider
    {
        const string PackNotation = "pack://application:,,,/MessageCenterUI;component/Views/Images/";

        const string JAWSIcon = "Icons/JE48_a.png";
        const string ZoomTextIcon = "Icons/ZE48_a.png";
        const string FusionIcon = "Icons/FE48_a.png";

        const string AnnouncementCategory = "Categories/Announcement.png";
        const string EventsAndConferencesCategory = "Categories/EventsandConferences.png";
        const string PodcastsCategory = "Categories/Podcasts.png";
        const string PowerTipsCategory = "Categories/PowerTips.png";
        const string TrainingCategory = "Categories/Training.png";
        const string UpdatesCategory = "Categories/Updates.png";
        const string WhatsNewCategory = "Categories/WhatsNew.png";

        public static string GetApplicationIcon(string product)
        {
            string icon = string.Empty;
            // ToUpper uses the current culture; two product names have their own icons, and any
            // other value, including an empty string, gets FusionIcon.
            switch (product.ToUpper())
            {
                case "JAWS":
                    icon = JAWSIcon;
                    break;
                case "ZOOMTEXT":
                    icon = ZoomTextIcon;
                    break;
                default:
                    icon = FusionIcon;
                    break;
            }
            return PackNotation + icon;
        }

        public static string GetCategoryIcon(string category)
        {
            string icon = string.Empty;
            // Spaces and apostrophes are removed before the invariant upper-casing, so "What's
            // New" becomes WHATSNEW and "Events and Conferences" becomes EVENTSANDCONFERENCES.
            switch (category.Replace(" ", "").Replace("'", "").ToUpperInvariant())
            {
                case "WHATSNEW":
                    icon = WhatsNewCategory;
                    break;
                case "TRAINING":
                    icon = TrainingCategory;
                    break;
                case "EVENTSANDCONFERENCES":
                    icon = EventsAndConferencesCategory;
                    break;
                case "PODCASTS":
                    icon = PodcastsCategory;
                    break;
                case "POWERTIPS":
                    icon = PowerTipsCategory;
                    break;
                case "UPDATES":
                    icon = UpdatesCategory;
                    break;
                // Announcement has no case of its own, so it and every unrecognized category end
                // up here.
                default:
                    icon = AnnouncementCategory;
                    break;
            }
            return PackNotation + icon;
        }
    }
}
