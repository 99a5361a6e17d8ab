/*
 * Stand-in for dmslib's shared program settings (the maker's library can't be had): the folders and
 * names that MainWindow reads, the command-line argument prefixes, the log and the XML files.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace dmslib
{
    public static class Constants
    {
        public const string DMSCONFIG = "-dmsconfig=";
        public const string PRIMARYSERVER = "-primaryserver=";
        public const string SECONDARYSERVER = "-secondaryserver=";
        public const string CONNECTEDSERVER = "-connectedserver=";
    }

    /// <summary>
    /// The defaults are those of a start with no config file; a config file's elements replace them.
    /// </summary>
    public class MainData
    {
        public string language = "en";
        public string mainDirectoryPath = AppContext.BaseDirectory;
        public string configFolder = "Config";
        public string licenseFilename = "dms.lic";
        public string SQLServerName = "SQLEXPRESS";
        public string SQLDatabaseName = "DMS";
    }

    public class SaveLoadMainData
    {
        public MainData Load(string dmsConfigFilepath)
        {
            if (File.Exists(dmsConfigFilepath))
                return Serialization.DeserializeObject<MainData>(dmsConfigFilepath);
            return new MainData();
        }
    }

    public static class MyLog
    {
        public static void Write(MainData mainData, string text)
        {
            File.AppendAllText(Path.Combine(mainData.mainDirectoryPath, "log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
        }
    }

    public static class Serialization
    {
        public static void SerializeObject(string path, object obj)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path))
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
            }
        }

        public static T DeserializeObject<T>(string path)
        {
            using (StreamReader reader = new StreamReader(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
