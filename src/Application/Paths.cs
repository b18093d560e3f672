/*
 * Computes fixed folder and file locations once, when the class is first used. The configuration
 * files sit under a per-user folder, and one library path is resolved next to the running
 * assembly.
 */
using System.IO;
using System.Reflection;

namespace Pelvodor.Application
{
    public class Paths
    {
        /// <summary>
        /// Per-user roaming AppData folder, for example %APPDATA%\PELVODOR\Civil3D\ICS. Every other
        /// path below depends on it.
        /// </summary>
        public static string ConfigurationsFolder { get;} =  Path.Combine(
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.ApplicationData),
                @"PELVODOR\Civil3D\ICS");

        /// <summary>
        /// Static initializers run in declaration order, so ConfigurationsFolder must stay above
        /// every path built from it. If it were moved below them, Path.Combine would receive null
        /// and throw.
        /// </summary>
        public static string ConfigurationSettingsFile { get; } = Path.Combine(ConfigurationsFolder, "ConfigurationSettings.xml");

        public static string DefaultAutofillConfigurationFile { get; } = Path.Combine(ConfigurationsFolder, "Default.xml");

        public static string MetafieldConfigurationsFolder { get; } = Path.Combine(ConfigurationsFolder, "MetafieldsConfigurations");

        /// <summary>
        /// Resolved from the executing assembly's own directory, not from the process working
        /// directory.
        /// </summary>
        public static string FontAwesomeLibrary { get; } = Path.Combine(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
            "FontAwesome.WPF.dll");
    }
}
