/*
 * Sets up message translation for a language code and product at startup: points the localizer at
 * the application folder, finds the locale folder and message domain for the product, falls back
 * to that folder and a fixed domain when none is found, sets the locale, then aligns .NET and WPF
 * culture. Any exception is logged and skips the remaining steps.
 */
using LocalizerDotNetAPI;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Markup;

namespace MessageCenterUI.Localization;

internal class PoLocalizer
{
    public void InitializeAssembly(string language, string parentProduct)
    {
        try
        {
            var appDir = AppContext.BaseDirectory;
            if (appDir != null)
            {
                // Removes a trailing separator, so C:\App\ becomes C:\App, before the path is
                // passed on and reused as the fallback locale folder.
                appDir = Path.TrimEndingDirectorySeparator(appDir);
            }

            Localizer.SetLocalizerDLLDirectory(appDir!);

            Localizer.FindProductLocaleDirectory(out string localeDirectory, out string messageDomain, language, GetPossibleProducts(parentProduct));

            if (string.IsNullOrEmpty(localeDirectory))
            {
                localeDirectory = appDir ?? string.Empty;
            }

            if (string.IsNullOrEmpty(messageDomain))
            {
                messageDomain = "JAWS";
            }

            Localizer.SetDefaultMessageDomain(messageDomain, localeDirectory);
            Localizer.SetLocaleFromThreeLetterAbbrev(language);

            SetUICulture(language);
        }
        catch(Exception ex)
        {
            Logging.FSLogError(Logger.General, "Error initializing Localization: {0}", ex);
        }
    }

    // HACK! fake fusion into zoomtext which is what message center is ultimately translated under
    private static string[] GetPossibleProducts(string product)
    {
        // The one name checked is matched ignoring case and replaced by a single other product
        // name; any other name is searched as given.
        if (product.Equals("fusion", StringComparison.OrdinalIgnoreCase))
        {
            return ["ZoomText"];
        }

        return [product];
    }

    /// <summary>
    /// Look for finer granularity culture that is locale-specific
    /// needed by bidi support
    /// </summary>
    private void SetUICulture(string language)
    {
        var currentCulture = CultureInfo.CurrentCulture;
        // Only two letters are compared, e.g. enu gives en, matching the neutral culture whose
        // Windows name ENU starts with EN; the first match wins and is applied only if its ISO
        // language differs from the current culture's, so a current en-GB is kept.
        var targetLanguage = language[..2];
        
        foreach (var culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
        {
            if (string.Equals(targetLanguage, culture.ThreeLetterWindowsLanguageName[..2], StringComparison.OrdinalIgnoreCase))
            {
                if (string.Equals(culture.TwoLetterISOLanguageName, currentCulture.TwoLetterISOLanguageName , StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = culture; // for mediaelement
                break;
            }
        }

        // FrameworkProperty .OverrideMetadata must run before controls are created
        FrameworkElement.LanguageProperty.OverrideMetadata(
            typeof(FrameworkElement), new FrameworkPropertyMetadata(
                XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

    }
}
