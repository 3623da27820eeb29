using System;
using System.IO;
using Newtonsoft.Json;

namespace FuncLib.PublicService
{
    /// <summary>
    /// Folders under the program's folder.
    /// </summary>
    public static class PathService
    {
        public static string BasePath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// The work log, one file a day.
        /// </summary>
        public static string WorkLogPath
        {
            get { return Path.Combine(BasePath, "WorkLog"); }
        }

        /// <summary>
        /// Settings, accounts and the phone number database.
        /// </summary>
        public static string DataPath
        {
            get { return Path.Combine(BasePath, "Data"); }
        }

        /// <summary>
        /// Exported friend lists.
        /// </summary>
        public static string ExportPath
        {
            get { return Path.Combine(BasePath, "Export"); }
        }

        /// <summary>
        /// Files shipped with the program, and the WeChat APK the user supplies.
        /// </summary>
        public static string ResPath
        {
            get { return Path.Combine(BasePath, "Res"); }
        }

        /// <summary>
        /// The path of a file in the data folder, creating the folder.
        /// </summary>
        public static string DataFile(string name)
        {
            Directory.CreateDirectory(DataPath);
            return Path.Combine(DataPath, name);
        }

        /// <summary>
        /// Reads a JSON file of the data folder, or gives a new T when there is none.
        /// </summary>
        public static T ReadJson<T>(string name) where T : new()
        {
            var file = DataFile(name);
            return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file)) ?? new T() : new T();
        }

        public static void WriteJson(string name, object value)
        {
            File.WriteAllText(DataFile(name), JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
