/*
 * Reads a user identity JSON file once at construction and keeps both the raw text and its parsed
 * form. The file is then deleted, so a later instance finds nothing. The raw text is hashed for
 * comparison. Product and locale come from the parsed form, with fixed defaults when reading
 * failed or the fields are absent, and errors are logged and leave the fields null.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text;
using System.Security.Cryptography;
using FSLogging;
using MessageCenterAPI.Public;

namespace MessageCenterUI.Services
{
    public class UserIdentityProvider : IUserIdentityProvider
    {
        private readonly IAppConfig _appConfig;
        private const string DefaultProduct = "Fusion";
        private const string DefaultLocale = "enu";

        private UserIdentity? _userIdentity;
        private string? _userIdentityJson;

        public UserIdentityProvider(IAppConfig appConfig)
        {
            ArgumentNullException.ThrowIfNull(appConfig, nameof(appConfig));

            _appConfig = appConfig;

            Initialize();
        }

        public string GetAsJson()
        {
            return _userIdentityJson ?? string.Empty;
        }

        public string GetAsHash()
        {
            if (string.IsNullOrEmpty(_userIdentityJson))
            {
                Logging.FSLogError(
                    Logger.General,
                    "Cannot get as hash: emtpy user identity json.");

                return string.Empty;
            }

            try
            {
                // SHA-256 over the UTF-8 bytes of the exact text gives 32 bytes, which encode to
                // 44 Base64 characters. Any whitespace or ordering change in the file changes the
                // hash.
                var hashBytes = SHA256.HashData(Encoding.UTF8.GetBytes(_userIdentityJson));

                return Convert.ToBase64String(hashBytes);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(
                    Logger.General,
                    "Error converting user identity to hash: {0}",
                    ex);

                return string.Empty;
            }
        }

        public string GetProduct()
        {
            return _userIdentity?.Product ?? DefaultProduct;
        }

        public string GetLocale()
        {
            return _userIdentity?.Locale ?? DefaultLocale;
        }

        private void Initialize()
        {
            try
            {
                // If deserializing throws, the raw text is already kept and the file is not
                // deleted. GetAsJson and GetAsHash still work from that text.
                _userIdentityJson = File.ReadAllText(_appConfig.UserIdentityPath);
                _userIdentity = JsonSerializer.Deserialize<UserIdentity>(_userIdentityJson);
                File.Delete(_appConfig.UserIdentityPath);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(
                    Logger.General,
                    "Error regarding user identity temp file: {0}",
                    ex);
            }
        }
    }
}
