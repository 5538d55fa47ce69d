/*
 * Saves changed settings keyed by id and loads the full Settings.
 */
using MessageCenterUI.Models;

namespace MessageCenterUI.Services;

public interface ISettingsStorage
{
    void Store(Dictionary<string, bool> changedSettings);
    Settings Get();
}
