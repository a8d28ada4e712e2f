// Stands in for the game engine's Application: the data folders and Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string dataFolder;

        /// <summary>Stand-in setting: default env GAME_DATA_DIR, else "&lt;current dir&gt;/data".</summary>
        public static string DataFolder
        {
            get
            {
                if (dataFolder == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    dataFolder = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : env;
                }
                return dataFolder;
            }
            set { dataFolder = value; }
        }

        /// <summary>DataFolder, created when needed.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(DataFolder);
                return DataFolder;
            }
        }

        public static string dataPath => DataFolder + "/Data";

        /// <summary>Stand-in reader: set by Quit; the host ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void Quit()
        {
            QuitRequested = true;
        }
    }
}
