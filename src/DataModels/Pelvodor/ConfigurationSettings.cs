/*
 * Holds the location of a personal reference library and seven shared ones, each with its own
 * on/off flag, and saves or loads them as a UTF-8 XML file through XmlSerializer. GetPath walks
 * the flags in a fixed priority order, the personal library first and then SharedPath through
 * SharedPath6, and returns the first enabled location that exists on disk. Serialize and
 * Deserialize both work on the public read-write properties, so any value given such a property is
 * written to the file and read back.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Pelvodor.DataModels.Pelvodor
{
    /// <summary>
    /// Конфигурационные настройки
    /// </summary>
    public class ConfigurationSettings
    {
        /// <summary>
        /// Paths default to the empty string rather than null, so an unset path simply fails the
        /// existence check in GetPath.
        /// </summary>
        private string _personalPath = "";
        private string _sharedPath = "";
        private string _sharedPath1 = "";
        private string _sharedPath2 = "";
        private string _sharedPath3 = "";
        private string _sharedPath4 = "";
        private string _sharedPath5 = "";
        private string _sharedPath6 = "";

        /// <summary>
        /// Only the personal library starts enabled, so a fresh instance with empty paths still
        /// makes GetPath return null.
        /// </summary>
        private bool _personal = true;
        private bool _shared = false;
        private bool _shared1 = false;
        private bool _shared2 = false;
        private bool _shared3 = false;
        private bool _shared4 = false;
        private bool _shared5 = false;
        private bool _shared6 = false;

        /// <summary>
        /// Персональный путь
        /// </summary>
        public string PersonalPath
        {
            get { return _personalPath; }
            set { _personalPath = value; }
        }

        /// <summary>
        /// Путь к общему справочнику 1
        /// </summary>
        public string SharedPath
        {
            get { return _sharedPath; }
            set { _sharedPath = value; }
        }

        /// <summary>
        /// Путь к общему справочнику 2
        /// </summary>
        public string SharedPath1
        {
            get { return _sharedPath1; }
            set { _sharedPath1 = value; }
        }

        /// <summary>
        /// Путь к общему справочнику 3
        /// </summary>
        public string SharedPath2
        {
            get { return _sharedPath2; }
            set { _sharedPath2 = value; }
        }

        /// <summary>
        /// Путь к общему справочнику 4
        /// </summary>
        public string SharedPath3
        {
            get { return _sharedPath3; }
            set { _sharedPath3 = value; }
        }

        /// <summary>
        /// Путь к общему справочнику 5
        /// </summary>
        public string SharedPath4
        {
            get { return _sharedPath4; }
            set { _sharedPath4 = value; }
        }

        /// <summary>
        /// Путь к общему справочнику 6
        /// </summary>
        public string SharedPath5
        {
            get { return _sharedPath5; }
            set { _sharedPath5 = value; }
        }

        /// <summary>
        /// Путь к общему справочнику 7
        /// </summary>
        public string SharedPath6
        {
            get { return _sharedPath6; }
            set { _sharedPath6 = value; }
        }

        /// <summary>
        /// Персональный справочник включён
        /// </summary>
        public bool Personal
        {
            get { return _personal; }
            set { _personal = value; }
        }

        /// <summary>
        /// Справочник 1 включён
        /// </summary>
        public bool Shared
        {
            get { return _shared; }
            set { _shared = value; }
        }

        /// <summary>
        /// Справочник 2 включён
        /// </summary>
        public bool Shared1
        {
            get { return _shared1; }
            set { _shared1 = value; }
        }

        /// <summary>
        /// Справочник 3 включён
        /// </summary>
        public bool Shared2
        {
            get { return _shared2; }
            set { _shared2 = value; }
        }

        /// <summary>
        /// Справочник 4 включён
        /// </summary>
        public bool Shared3
        {
            get { return _shared3; }
            set { _shared3 = value; }
        }

        /// <summary>
        /// Справочник 5 включён
        /// </summary>
        public bool Shared4
        {
            get { return _shared4; }
            set { _shared4 = value; }
        }

        /// <summary>
        /// Справочник 6 включён
        /// </summary>
        public bool Shared5
        {
            get { return _shared5; }
            set { _shared5 = value; }
        }

        /// <summary>
        /// Справочник 7 включён
        /// </summary>
        public bool Shared6
        {
            get { return _shared6; }
            set { _shared6 = value; }
        }

        /// <summary>
        /// Возвращает путь к справочнику с более высоким приоритетом
        /// </summary>
        /// <returns></returns>
        public string GetPath()
        {
            // Any exception raised while checking the locations is swallowed, and GetPath then
            // returns null below.
            try
            {
                // The order of these checks sets the priority. For example, if Personal is true
                // but PersonalPath does not exist, Shared is false, and Shared1 is true with an
                // existing SharedPath1, the result is SharedPath1.
                if (Personal && Exists(PersonalPath)) return PersonalPath;
                else if (Shared && Exists(SharedPath)) return SharedPath;
                else if (Shared1 && Exists(SharedPath1)) return SharedPath1;
                else if (Shared2 && Exists(SharedPath2)) return SharedPath2;
                else if (Shared3 && Exists(SharedPath3)) return SharedPath3;
                else if (Shared4 && Exists(SharedPath4)) return SharedPath4;
                else if (Shared5 && Exists(SharedPath5)) return SharedPath5;
                else if (Shared6 && Exists(SharedPath6)) return SharedPath6;
            }
            catch { }

            // Reached when no enabled location exists, so callers must expect null.
            return null;
        }

        /// <summary>
        /// A location counts as present whether it names a folder or a single file.
        /// </summary>
        private bool Exists(string path)
        {
            return Directory.Exists(path) || File.Exists(path);
        }

        /// <summary>
        /// Сериализация настроек в xml документ
        /// </summary>
        public void Serialize(string path)
        {
            // Passing false overwrites an existing file instead of appending to it.
            using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
            {
                // The serializer is built for the instance's runtime type rather than a fixed
                // type.
                XmlSerializer xmlSerializer = new XmlSerializer(this.GetType());
                xmlSerializer.Serialize(sw, this);
                sw.Flush();
            }
        }

        /// <summary>
        /// Десериализация настроек из xml документа
        /// </summary>
        public static ConfigurationSettings Deserialize(string path)
        {
            // This default instance is returned if deserialization throws, giving the default
            // flags and empty paths.
            ConfigurationSettings s = new ConfigurationSettings();

            // The file is opened before the try block, so a missing or locked file throws to the
            // caller instead of falling back to defaults.
            TextReader reader = new StreamReader(path, System.Text.Encoding.UTF8);
            XmlSerializer deserializer = new XmlSerializer(typeof(ConfigurationSettings));

            try
            {
                // Elements missing from the XML keep the field defaults of the newly created
                // object.
                s = (ConfigurationSettings)deserializer.Deserialize(reader);
            }
            catch { }

            // The reader is closed whether or not deserialization succeeded, because the catch
            // above swallows the error.
            reader.Close();
            reader.Dispose();

            return s;
        }
    }
}
