/*
 * Loads the settings file named by the app configuration once, in the constructor, and keeps the
 * result in memory. A missing, unreadable or null-deserializing file leaves default settings.
 * Store applies changes keyed by localized name to that in-memory copy and reports each one to the
 * product without writing the file. Before notifying, each key is translated back to a setting ID
 * through SettingsHelper.
 */
using System.Collections.Generic;
using System.Text.Json;
using MessageCenterUI.Localization;
using System.IO;
using FSLogging;
using MessageCenterUI.Models;

namespace MessageCenterUI.Services
{
    public class SettingsStorage : ISettingsStorage
    {
        // Cached serializer options
        private static readonly JsonSerializerOptions _jsonSerializerOptions = new()
        {
            PropertyNameCaseInsensitive = true
        };

        private readonly IAppConfig _appConfig;
        private readonly IProductCommunicator _productCommunicator;

        private Settings? _settings;

        public SettingsStorage(IAppConfig appConfig, ITelemetry telemetry, IProductCommunicator productCommunicator)
        {
            ArgumentNullException.ThrowIfNull(appConfig, nameof(appConfig));
            ArgumentNullException.ThrowIfNull(telemetry, nameof(telemetry));

            _appConfig = appConfig;
            _productCommunicator = productCommunicator;

            Initialize();
        }

        /// <summary>
        /// Returns the cached instance itself, so callers see changes made later by Store.
        /// </summary>
        public Settings Get()
        {
            return _settings ?? new Settings();
        }

        /// <summary>
        /// A key equal to a category name sets that category's ignored flag, using a case-sensitive
        /// match. The localized disable-notifications name sets that flag instead. Every key is
        /// forwarded to the product, with an empty ID when SettingsHelper cannot map it. Example:
        /// the localized podcast name with true marks that category ignored and sends
        /// IgnoredCategory_Podcast, true.
        /// </summary>
        public void Store(Dictionary<string, bool> changedSettings)
        {
            foreach (var setting in changedSettings)
            {
                var category = _settings?.IgnoredCategories.Find(c => setting.Key == c.Category); 
                if (category != null)
                {
                    category.Ignored = setting.Value;
                }

                if (setting.Key == LocalizedStrings.DisableMessageNotifications && _settings != null)
                {
                    _settings.DisableMessageNotifications = setting.Value;
                }

                _productCommunicator.NotifyProductOfSettingsChange(SettingsHelper.GetSettingID(setting.Key), setting.Value);
            }
        }

        private void Initialize()
        {
            if (!File.Exists(_appConfig.SettingsPath))
            {
                Logging.FSLogError(
                    Logger.General,
                    "Error temp file containing Message Center Settings could not be found");

                _settings = new Settings();
                return;
            }

            try
            {
                var json = File.ReadAllText(_appConfig.SettingsPath);
                _settings = JsonSerializer.Deserialize<Settings>(json, _jsonSerializerOptions) ?? new Settings();
            }
            catch (Exception ex)
            {
                Logging.FSLogError(
                    Logger.General,
                    "Error deserializing temp settings file for Message Center: {0}",
                    ex);
                _settings = new Settings();
            }
        }
    }
}
