/*
 * Describes the user and installation as plain settable values: numeric access code and serial,
 * product, version, locale and platform strings defaulting to empty, and hardware and feature-gate
 * lists defaulting to empty lists.
 */
namespace MessageCenterAPI.Public;

public class UserIdentity
{
    public int AccessCode { get; set; }
    public int Serial { get; set; }
    public string Product { get; set; } = string.Empty;
    public string ProductVersion { get; set; } = string.Empty;
    public string Locale { get; set; } = string.Empty;
    public string Geolocation { get; set; } = string.Empty;
    public string OperatingSystem { get; set; } = string.Empty;
    public string Architecture { get; set; } = string.Empty;
    public string BuildType { get; set; } = string.Empty;
    public string AuthType { get; set; } = string.Empty;
    public List<string> Hardware { get; set; } = [];
    public List<string> FeatureGates { get; set; } = [];
}
