/*
 * Edits the per-category ignore flags and the notification switch held in settings storage. The
 * constructor loads the settings once, keeps them as the baseline and exposes each category entry
 * as its own property. ApplySettings later compares the properties with that baseline and stores
 * only the entries that differ.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MessageCenterUI.Localization;
using MessageCenterUI.Models;
using MessageCenterUI.Services;
using System.Windows.Input;

namespace MessageCenterUI.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private bool _disableMessageNotifications;
        private readonly ISettingsStorage _settingsStorage;
        private readonly Settings _previousSettings;

        public SettingsViewModel(ITelemetry telemetry, IMessenger messenger, ISettingsStorage settingsStorage)
            : base(telemetry, messenger)
        {
            ArgumentNullException.ThrowIfNull(telemetry);
            ArgumentNullException.ThrowIfNull(messenger);
            _settingsStorage = settingsStorage;
            _previousSettings = _settingsStorage.Get();

            // IgnoredCategories is read by position, so it needs at least seven entries in this
            // order: announcement, events and conferences, podcast, power tips, training, updates
            // and what's new; with fewer entries this throws.
            var settings = (Settings)_previousSettings.Clone();
            Announcement = settings.IgnoredCategories[0];
            EventsAndConferences = settings.IgnoredCategories[1];
            Podcast = settings.IgnoredCategories[2];
            PowerTips = settings.IgnoredCategories[3];
            Training = settings.IgnoredCategories[4];
            Updates = settings.IgnoredCategories[5];
            WhatsNew = settings.IgnoredCategories[6];
            DisableMessageNotifications = settings.DisableMessageNotifications;

            ApplySettingsCommand = new RelayCommand(ApplySettings);
        }

        public ObservableIgnoredCategory Announcement { get; private set; }
        public ObservableIgnoredCategory EventsAndConferences { get; private set; }
        public ObservableIgnoredCategory Podcast { get; private set; }
        public ObservableIgnoredCategory PowerTips { get; private set; }
        public ObservableIgnoredCategory Training { get; private set; }
        public ObservableIgnoredCategory Updates { get; private set; }
        public ObservableIgnoredCategory WhatsNew { get; private set; }

        public bool DisableMessageNotifications
        {
            get => _disableMessageNotifications;
            set => SetProperty(ref _disableMessageNotifications, value);
        }

        public ICommand ApplySettingsCommand { get; }

        private void ApplySettings()
        {
            // Keys are category names, plus the localized DisableMessageNotifications string for
            // the notification switch; values are the new settings.
            var changedSettings = new Dictionary<string, bool>();

            CheckSettingAltered(changedSettings, Announcement);
            CheckSettingAltered(changedSettings, EventsAndConferences);
            CheckSettingAltered(changedSettings, Podcast);
            CheckSettingAltered(changedSettings, PowerTips);
            CheckSettingAltered(changedSettings, Training);
            CheckSettingAltered(changedSettings, Updates);
            CheckSettingAltered(changedSettings, WhatsNew);
            if (DisableMessageNotifications != _previousSettings.DisableMessageNotifications)
            {
                changedSettings.Add(LocalizedStrings.DisableMessageNotifications, DisableMessageNotifications);
            }

            // Store is called even when nothing changed, with an empty dictionary, and the
            // baseline is not refreshed, so a later apply still compares with the values loaded at
            // construction.
            _settingsStorage.Store(changedSettings);
        }

        /// <summary>
        /// Adds the category's new Ignored value when it differs from the baseline entry with the
        /// same Category and skips categories missing from the baseline; Dictionary.Add throws if
        /// two properties share a category.
        /// </summary>
        private void CheckSettingAltered(Dictionary<string, bool> changedSettings, ObservableIgnoredCategory ignoredCategory)
        {
            var original = _previousSettings.IgnoredCategories.FirstOrDefault(ic => ic.Category.Equals(ignoredCategory.Category));
            // Check if the category was altered.
            if (original is not null && original.Ignored != ignoredCategory.Ignored)
            {
                changedSettings.Add(ignoredCategory.Category, ignoredCategory.Ignored);
            }

        }

    }

}
