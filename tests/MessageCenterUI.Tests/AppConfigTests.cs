/*
 * Checks how AppConfig merges command-line switches with environment variables: while the
 * variables are set their values win over the arguments, and once the variables are restored the
 * same arguments decide.
 */
using MessageCenterUI.Models;
using MessageCenterUI.Services;

namespace MessageCenterUI.Tests;

[Collection(GlobalStateCollection.Name)]
public class AppConfigTests
{
    [Fact]
    public void CommandLineAndEnvironmentGiveTheConfiguration()
    {
        // The arguments mix '/' and '-' prefixes, a quoted value, a switch without a value and an
        // unknown name; the unknown switch must not stop the others from being read.
        string[] args = ["/usersettings=\"arg-settings-dir\"", "-settings=settings.json", "/useridentity=identity.json", "/debug=1", "/silent", "/unknown=1"];

        using (new EnvironmentVariables(
            ("DRAVIZA_MESSAGECENTER_USERSETTINGSPATH", "env-settings-dir"),
            ("DRAVIZA_MESSAGECENTER_DEBUGMODE", "0"),
            ("DRAVIZA_MESSAGECENTER_SERVERADDRESS", "http://127.0.0.1:5000/messages")))
        {
            var config = new AppConfig(new CommandLine(args), new SystemConfig());

            Assert.Equal("env-settings-dir", config.UserSettingsPath);
            Assert.Equal("settings.json", config.SettingsPath);
            Assert.Equal("identity.json", config.UserIdentityPath);
            Assert.False(config.DebugMode);
            Assert.False(config.SilentMode);
            Assert.Equal("http://127.0.0.1:5000/messages", config.ServerAddress);
        }

        // Leaving the using block restores the earlier variables, so only the arguments count
        // here: the quotes around the settings folder are dropped and /debug=1 turns debug mode
        // on.
        var withoutEnvironment = new AppConfig(new CommandLine(args), new SystemConfig());
        Assert.Equal("arg-settings-dir", withoutEnvironment.UserSettingsPath);
        Assert.True(withoutEnvironment.DebugMode);
    }
}
