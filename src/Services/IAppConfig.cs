/*
 * Read-only view of startup paths, server address and the debug and silent flags.
 */
namespace MessageCenterUI.Services;

public interface IAppConfig
{
    string UserSettingsPath { get; }
    string UserIdentityPath { get; }
    string SettingsPath { get; }
    string ServerAddress { get; }
    bool DebugMode { get; }
    bool SilentMode { get; }
}
