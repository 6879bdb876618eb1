using Microsoft.Extensions.Configuration;

namespace Ralrolio.Core.Infraestructure.CrossCutting.Configuration
{
    /// <summary>
    /// Reads the application settings (appsettings.json, the environment and the command line).
    /// </summary>
    public static class ConfigManager
    {
        public static IConfiguration Configuration { get; set; }

        public static string GetValue(string key)
        {
            return Configuration?[key];
        }

        /// <summary>
        /// True when the setting Testing is true: the register operations then answer from the
        /// sample responses instead of calling the gateway.
        /// </summary>
        public static bool IsTesting()
        {
            bool testing;
            return bool.TryParse(GetValue("Testing"), out testing) && testing;
        }
    }
}
