using Pelvodor.Application;
using Pelvodor.UI.WPF.Model;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Pelvodor.DataModels.Pelvodor
{
    /// <summary>
    /// Keeps the configuration files of the plug-in: the configuration settings and the autofill
    /// and copy configurations, all in the configurations folder.
    /// </summary>
    public class ConfigurationManager
    {
        /// <summary>
        /// Folder of the configuration settings and the autofill and copy configurations.
        /// </summary>
        public static string ConfigurationsFolder => Paths.ConfigurationsFolder;

        public static bool ConfigurationSettingsExist => File.Exists(Paths.ConfigurationSettingsFile);

        /// <summary>
        /// Writes the settings file with the configurations folder as the personal catalogue.
        /// </summary>
        public static void CreateDefaultConfigurationSettings()
        {
            var settings = new ConfigurationSettings { PersonalPath = ConfigurationsFolder };
            settings.Serialize(Paths.ConfigurationSettingsFile);
        }

        public static ConfigurationSettings LoadConfigurationSettings()
        {
            return ConfigurationSettings.Deserialize(Paths.ConfigurationSettingsFile);
        }

        /// <summary>
        /// Reads the saved autofill and copy configurations, the default one included; the
        /// settings file is not one of them.
        /// </summary>
        public static List<AutofillAndCopyValueConfiguration> LoadExistingConfigurations()
        {
            return Directory.GetFiles(ConfigurationsFolder, "*.xml")
                .Where(f => Path.GetFileName(f) != Path.GetFileName(Paths.ConfigurationSettingsFile))
                .OrderBy(f => f)
                .Select(AutofillAndCopyValueConfiguration.Deserialize)
                .ToList();
        }

        /// <summary>
        /// Creates the "Default" configuration and saves it as the default configuration file.
        /// </summary>
        public static AutofillAndCopyValueConfiguration CreateDefaultConfiguration()
        {
            var configuration = new AutofillAndCopyValueConfiguration
            {
                ConfigurationName = Path.GetFileNameWithoutExtension(Paths.DefaultAutofillConfigurationFile),
                IsDefaultConfiguration = true
            };
            configuration.Serialize(Paths.DefaultAutofillConfigurationFile);
            return configuration;
        }
    }
}
