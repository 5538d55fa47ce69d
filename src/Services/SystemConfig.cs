/*
 * Reads process environment variables, returning null when one is unset, which drives AppConfig's
 * fallbacks.
 */
namespace MessageCenterUI.Services
{
    class SystemConfig : ISystemConfig
    {
        public string GetEnvvar(string envvarName)
        {
            return Environment.GetEnvironmentVariable(envvarName);
        }
    }
}
