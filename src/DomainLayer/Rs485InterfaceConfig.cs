using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// The settings a new RS-485 interface starts with, as the interface module last gave them; they are kept for the
    /// user in a file beside the program's other user settings.
    /// </summary>
    public static class Rs485InterfaceConfig
    {
        private static string FileName => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Brand.Current.AppTitle, "Rs485Interface.config");

        /// <summary>
        /// The settings saved last; null when none were saved or the file cannot be read any more.
        /// </summary>
        public static object LoadConfig()
        {
            if (!File.Exists(FileName))
            {
                return null;
            }

            try
            {
                using var stream = File.OpenRead(FileName);
                return new BinaryFormatter().Deserialize(stream);
            }
            catch (SerializationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps the settings (a serializable object of the interface module); null forgets them.
        /// </summary>
        public static void SaveConfig(object data)
        {
            if (data == null)
            {
                File.Delete(FileName);
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            using var stream = File.Create(FileName);
            new BinaryFormatter().Serialize(stream, data);
        }
    }
}
