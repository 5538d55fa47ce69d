/*
 * Returns the value of a named environment variable as a string.
 */
namespace MessageCenterUI.Services;

internal interface ISystemConfig
{
    string GetEnvvar(string envvarName);
}
