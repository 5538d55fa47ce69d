// Stand-in for the maker's gettext localizer, which no registry serves: it finds the product's
// locale folder and looks up translations in <localeDirectory>/<culture>/LC_MESSAGES/<domain>.mo through NGettext.
using System.Globalization;
using NGettext;

namespace LocalizerDotNetAPI;

public static class Localizer
{
    private static string _dllDirectory = string.Empty;
    private static string _messageDomain = string.Empty;
    private static string _localeDirectory = string.Empty;
    private static ICatalog? _catalog;

    public static void SetLocalizerDLLDirectory(string directory)
    {
        _dllDirectory = directory;
    }

    public static void FindProductLocaleDirectory(out string localeDirectory, out string messageDomain, string language, string[] products)
    {
        var product = products.FirstOrDefault(p => Directory.Exists(Path.Combine(_dllDirectory, p)));
        localeDirectory = product == null ? string.Empty : Path.Combine(_dllDirectory, product);
        messageDomain = product ?? string.Empty;
    }

    public static void SetDefaultMessageDomain(string domain, string localeDirectory)
    {
        _messageDomain = domain;
        _localeDirectory = localeDirectory;
    }

    // Matches the culture as the program's PoLocalizer does: by the first two letters of its three-letter Windows name.
    public static void SetLocaleFromThreeLetterAbbrev(string language)
    {
        var culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c =>
            string.Equals(c.ThreeLetterWindowsLanguageName[..2], language[..2], StringComparison.OrdinalIgnoreCase));
        _catalog = culture == null ? null : new Catalog(_messageDomain, _localeDirectory, culture);
    }

    public static string Localize(string msgid) => _catalog?.GetString(msgid) ?? msgid;

    public static string Localize(string context, string msgid) => _catalog?.GetParticularString(context, msgid) ?? msgid;
}
