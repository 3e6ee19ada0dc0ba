using System;
using System.IO;
using System.Xml.Serialization;

namespace Daldevel.Utils
{
    /// <summary>
    /// The program's settings: one XML file, settings.xml in the program's data folder under the
    /// user's application data. Each part reads its own elements of it; a missing file or element
    /// keeps the defaults written in code.
    /// </summary>
    public static class ApplicationOptions
    {
        private static UpdaterPreferences updaterPreferences;

        public static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Daldevel");

        public static string SettingsPath => Path.Combine(DataFolder, "settings.xml");

        public static UpdaterPreferences UpdaterPreferences => updaterPreferences ?? (updaterPreferences = Load<ApplicationSettings>().UpdaterPreferences);

        /// <summary>
        /// Reads the settings file into T, whose members name the elements under the root
        /// element Settings; a new T when there is no file.
        /// </summary>
        public static T Load<T>() where T : new()
        {
            if (!File.Exists(SettingsPath))
            {
                return new T();
            }

            using (var stream = File.OpenRead(SettingsPath))
            {
                return (T)new XmlSerializer(typeof(T), new XmlRootAttribute("Settings")).Deserialize(stream);
            }
        }

        public class ApplicationSettings
        {
            public UpdaterPreferences UpdaterPreferences { get; set; } = new UpdaterPreferences();
        }
    }

    public class UpdaterPreferences
    {
        public bool CheckForUpdateAtStartup { get; set; } = true;

        public bool DisableCustomImages { get; set; }

        public bool ForceUpdate { get; set; }

        public string OfflineEngineType { get; set; } = "SQLite";
    }
}
