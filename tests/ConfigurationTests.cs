/*
 * Checks how configurations and their settings are stored and read back. Because xUnit builds a
 * new instance for each test, the constructor runs before every test: it makes sure the metafield
 * folder exists and empties the configurations folder, so each test begins like a first start.
 * Start then repeats the plug-in's start-up order, and the tests save, delete or damage files and
 * call it again to see what is listed. The Plug-in state collection keeps xUnit from running these
 * tests in parallel with the others in that collection, which share the same folders.
 */
using Pelvodor.Application;
using Pelvodor.DataModels.Enums;
using Pelvodor.DataModels.Pelvodor;
using Pelvodor.UI.WPF.Model;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Pelvodor.Tests
{
    [Collection("Plug-in state")]
    public class ConfigurationTests
    {
        public ConfigurationTests()
        {
            Directory.CreateDirectory(Paths.MetafieldConfigurationsFolder);
            // Only files directly in the folder are removed; any folder inside it stays. Without
            // this, files left by an earlier test would make Start behave like a later start.
            foreach (var file in Directory.GetFiles(Paths.ConfigurationsFolder)) { File.Delete(file); }
        }

        // What MainViewModel.LoadConfigurationSettings and LoadAvailableConfigurations do at start.
        private static List<AutofillAndCopyValueConfiguration> Start()
        {
            // Settings are created only when missing, so a second Start reads the file the first
            // one wrote.
            if (!ConfigurationManager.ConfigurationSettingsExist) { ConfigurationManager.CreateDefaultConfigurationSettings(); }
            ConfigurationManager.LoadConfigurationSettings();
            var confs = ConfigurationManager.LoadExistingConfigurations();
            // A default is added only when no loaded configuration is flagged default, which keeps
            // it from being listed twice; it goes first, read from its file when that exists, else
            // created.
            if (!confs.Any(c => c.IsDefaultConfiguration))
            {
                confs.Insert(0, File.Exists(Paths.DefaultAutofillConfigurationFile)
                    ? AutofillAndCopyValueConfiguration.Deserialize(Paths.DefaultAutofillConfigurationFile)
                    : ConfigurationManager.CreateDefaultConfiguration());
            }
            return confs;
        }

        [Fact]
        public void FirstStartCreatesSettingsAndDefaultAndListsTheDefaultOnce()
        {
            Start();
            Assert.True(File.Exists(Paths.ConfigurationSettingsFile));
            Assert.True(File.Exists(Paths.DefaultAutofillConfigurationFile));
            Assert.Equal(Paths.ConfigurationsFolder, ConfigurationManager.LoadConfigurationSettings().GetPath());

            // Second start: the default file now exists, and the list must still hold the default
            // only once.
            var configuration = Assert.Single(Start());
            Assert.True(configuration.IsDefaultConfiguration);
            Assert.Equal("Default", configuration.ConfigurationName);
        }

        [Fact]
        public void SavedAsConfigurationIsListedAndGoneAfterDelete()
        {
            // What Save As writes once the name is accepted, and what Delete removes.
            var roads = AutofillAndCopyValueConfiguration.CreateNew(Start().Single());
            roads.ConfigurationName = "Roads";
            // The copy comes from the default, so the flag must be cleared or two configurations
            // would be flagged default.
            roads.IsDefaultConfiguration = false;
            var path = Path.Combine(ConfigurationManager.ConfigurationsFolder, "Roads.xml");
            roads.Serialize(path);

            var confs = Start();
            // The default comes first and the saved one after it.
            Assert.Equal(new[] { "Default", "Roads" }, confs.Select(c => c.ConfigurationName));
            Assert.Single(confs, c => c.IsDefaultConfiguration);

            // Once its file is gone, the next start lists only the default again.
            File.Delete(path);
            Assert.Equal("Default", Start().Single().ConfigurationName);
        }

        [Fact]
        public void ConfigurationsComeBackFromTheirFilesWithTheirEntries()
        {
            var autofill = new AutofillAndCopyValueConfiguration { ConfigurationName = "Walls", UseAutofillAndCopyValue = true };
            autofill.Items.Add(new AutofillAndCopyEntry { TargetPropertyName = "System", PropertySource = PropertySourceType.CustomProvider, SourcePropertyName = "Classification System ID" });
            autofill.Items.Add(new AutofillAndCopyEntry { TargetPropertyName = "Length", AssignmentType = PropertyAssignmentType.CopyValue, PropertySource = PropertySourceType.Parameter, SourcePropertyName = "Length" });
            var path = Path.Combine(ConfigurationManager.ConfigurationsFolder, "Walls.xml");
            autofill.Serialize(path);
            var read = AutofillAndCopyValueConfiguration.Deserialize(path);
            // The GUID must survive the round trip, and the entries keep their order and their
            // enum values.
            Assert.Equal(autofill.GUID, read.GUID);
            Assert.Equal(new[] { "System", "Length" }, read.Items.Select(i => i.TargetPropertyName));
            Assert.Equal(PropertySourceType.Parameter, read.Items[1].PropertySource);
            Assert.Equal(PropertyAssignmentType.CopyValue, read.Items[1].AssignmentType);

            var metafields = new MetafieldValueConfiguration { Name = "5-44-3-A.1", GUID = "5-44-3-A.1", WriteMetafields = true };
            metafields.Items.Add(new MetafieldEntry { Name = "Not saved", MetafieldGUID = "mf-1", PropertyName = "Material", MetafieldType = TableMetafieldType.Map, SelectedMapRelationGuid = "1-M.1-Steel" });
            path = Path.Combine(Paths.MetafieldConfigurationsFolder, metafields.Name + ".xml");
            metafields.Serialize(path);
            // Name is set but not written to the file, so it reads back null, while the four
            // stored fields come back unchanged.
            var entry = Assert.Single(MetafieldValueConfiguration.Deserialize(path).Items);
            Assert.Null(entry.Name);
            Assert.Equal(("mf-1", "Material", TableMetafieldType.Map, "1-M.1-Steel"), (entry.MetafieldGUID, entry.PropertyName, entry.MetafieldType, entry.SelectedMapRelationGuid));
        }

        [Fact]
        public void GetPathTakesTheFirstEnabledCatalogueThatExists()
        {
            string first = Paths.ConfigurationsFolder, second = Paths.MetafieldConfigurationsFolder;
            // Worked case: the personal path does not exist, so it is passed over whatever its
            // flag; Shared is not yet enabled, so the enabled Shared1 gives the second folder.
            // Turning Shared on makes the first folder win, as it is checked earlier; with all
            // three off there is no path.
            var settings = new ConfigurationSettings { PersonalPath = "/missing", SharedPath = first, SharedPath1 = second, Shared1 = true };
            Assert.Equal(second, settings.GetPath());
            settings.Shared = true;
            Assert.Equal(first, settings.GetPath());
            settings.Personal = settings.Shared = settings.Shared1 = false;
            Assert.Null(settings.GetPath());
        }

        [Fact]
        public void DamagedFilesGiveTheDefaultObjects()
        {
            var path = Path.Combine(Paths.ConfigurationsFolder, "Damaged.xml");
            // A file that is not XML: each Deserialize gives a default object instead of throwing,
            // and the settings come back with Personal on.
            File.WriteAllText(path, "<not xml");
            Assert.Empty(AutofillAndCopyValueConfiguration.Deserialize(path).Items);
            Assert.Null(MetafieldValueConfiguration.Deserialize(path).GUID);
            Assert.True(ConfigurationSettings.Deserialize(path).Personal);
        }
    }
}
