/*
 * Wraps PlayerPrefs to store settings, level progress, world map position, endless progress and
 * the leaderboard. Setters write under the keys in StorageKeys and call PlayerPrefs.Save so each
 * value is flushed at once; getters return a fixed default when a key is absent. Completed levels
 * are kept as one comma-joined string, and the leaderboard as a JSON string that StorageManager
 * stores without parsing.
 */
using UnityEngine;
using System.Linq;

namespace NordeNex
{
    public static class StorageManager
    {
        #region Public API

        /// <summary>
        /// Each setter saves right after writing, so the value reaches disk without waiting for a
        /// later save.
        /// </summary>
        public static void SetMusicVolumeLevel(float value)
        {
            PlayerPrefs.SetFloat(StorageKeys.musicVolumeLevel, value);
            PlayerPrefs.Save();
        }

        public static void SetSfxVolumeLevel(float value)
        {
            PlayerPrefs.SetFloat(StorageKeys.sfxVolumeLevel, value);
            PlayerPrefs.Save();
        }

        public static void SetBrightnessLevel(float value)
        {
            PlayerPrefs.SetFloat(StorageKeys.brightnessLevel, value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Volumes default to 1 when never set; brightness defaults to 0.
        /// </summary>
        public static float GetMusicVolumeLevel()
        {
            return PlayerPrefs.GetFloat(StorageKeys.musicVolumeLevel, 1f);
        }

        public static float GetSfxVolumeLevel()
        {
            return PlayerPrefs.GetFloat(StorageKeys.sfxVolumeLevel, 1f);
        }

        public static float GetBrightnessLevel()
        {
            return PlayerPrefs.GetFloat(StorageKeys.brightnessLevel, 0f);
        }

        /// <summary>
        /// Appends levelName to the stored comma-separated list unless it is already there,
        /// compared case-insensitively; e.g. stored "a,b" plus "B" stays "a,b", and plus "c"
        /// becomes "a,b,c".
        /// </summary>
        public static void SetLevelComplete(string levelName)
        {
            // Only logs; the name is still processed.
            if (levelName.Contains(delimeterLevelNames))
            {
                Debug.LogError("LevelName cannot contain a comma. \"{0}\"", levelName);
            }

            var s = PlayerPrefs.GetString(StorageKeys.levelsCompleted, string.Empty);
            // RemoveEmptyEntries makes an unset key give an empty list rather than a list holding
            // one empty name.
            var split = s.Split(new string[]{delimeterLevelNames}, System.StringSplitOptions.RemoveEmptyEntries);

            if (!split.Contains(levelName, System.StringComparer.OrdinalIgnoreCase))
            {
                var newSplit = split.ToList();
                newSplit.Add(levelName);
                var newName = string.Join(delimeterLevelNames, newSplit.ToArray());

                PlayerPrefs.SetString(StorageKeys.levelsCompleted, newName);
            }

            PlayerPrefs.Save();
        }

        /// <summary>
        /// Same parsing as SetLevelComplete; true when any stored name matches, ignoring case.
        /// </summary>
        public static bool IsLevelComplete(string levelName)
        {
            if (levelName.Contains(delimeterLevelNames))
            {
                Debug.LogError("LevelName cannot contain a comma. \"{0}\"", levelName);
            }

            var s = PlayerPrefs.GetString(StorageKeys.levelsCompleted, string.Empty);
            var split = s.Split(new string[]{delimeterLevelNames}, System.StringSplitOptions.RemoveEmptyEntries);

            return split.Contains(levelName, System.StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Puts the saved world index in x and the level index in y, each 0 when unset.
        /// </summary>
        public static Vector2Int GetWorldMapPosition()
        {
            Vector2Int curPosition = Vector2Int.zero;

            curPosition.x = PlayerPrefs.GetInt(StorageKeys.curWorldIndex, 0);
            curPosition.y = PlayerPrefs.GetInt(StorageKeys.curLevelIndex, 0);

            return curPosition;
        }

        /// <summary>
        /// World and level indexes are written together and saved once.
        /// </summary>
        public static void SaveWorldMapPosition(int worldIndex, int levelIndex)
        {
            PlayerPrefs.SetInt(StorageKeys.curWorldIndex, worldIndex);
            PlayerPrefs.SetInt(StorageKeys.curLevelIndex, levelIndex);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Current and best endless growth levels default to 0 when unset.
        /// </summary>
        public static int GetCurrentFlowerGrowth()
        {
            return PlayerPrefs.GetInt(StorageKeys.curFlowerGrowthLevel, 0);
        }

        public static int GetBestEndlessFlowerGrowth()
        {
            return PlayerPrefs.GetInt(StorageKeys.bestEndlessFlowerGrowthLevel, 0);
        }

        public static void SetCurrentFlowerGrowth(int level)
        {
            PlayerPrefs.SetInt(StorageKeys.curFlowerGrowthLevel, level);
            PlayerPrefs.Save();
        }

        public static void SetBestEndlessFlowerGrowth(int level)
        {
            PlayerPrefs.SetInt(StorageKeys.bestEndlessFlowerGrowthLevel, level);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns the raw leaderboard JSON, or an empty string when unset, which
        /// LeaderboardManager turns into a table of empty slots.
        /// </summary>
        public static string GetLeaderboardValues()
        {
            return PlayerPrefs.GetString(StorageKeys.leaderboardValues, string.Empty);
        }

        public static void SetLeaderboardValues(string values)
        {
            PlayerPrefs.SetString(StorageKeys.leaderboardValues, values);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The caller supplies the fallback, which is returned while no name has been saved.
        /// </summary>
        public static string GetLastNewRecordName(string defaultName)
        {
            return PlayerPrefs.GetString(StorageKeys.lastNewRecordName, defaultName);
        }

        public static void SetLastNewRecordName(string value)
        {
            PlayerPrefs.SetString(StorageKeys.lastNewRecordName, value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Deletes all PlayerPrefs keys, not only those in StorageKeys.
        /// </summary>
        public static void ClearAll()
        {
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// Builds one line per listed key in the form key: "value", writing &lt;not set&gt; for
        /// absent keys; each value is read with the getter type it was stored with (string, float
        /// or int).
        /// </summary>
        public static string DebugString()
        {
            var s = string.Empty;

            string key = string.Empty;
            string value = string.Empty;

            key = StorageKeys.levelsCompleted;
            value = "<not set>";
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetString(key);
            }
            s += string.Format("{0}: \"{1}\"\n", key, value);

            key = StorageKeys.musicVolumeLevel;
            value = "<not set>";
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetFloat(key).ToString();
            }
            s += string.Format("{0}: \"{1}\"\n", key, value);

            key = StorageKeys.sfxVolumeLevel;
            value = "<not set>";
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetFloat(key).ToString();
            }
            s += string.Format("{0}: \"{1}\"\n", key, value);

            key = StorageKeys.curWorldIndex;
            value = "<not set>";
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetInt(key).ToString();
            }
            s += string.Format("{0}: \"{1}\"\n", key, value);

            key = StorageKeys.curLevelIndex;
            value = "<not set>";
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetInt(key).ToString();
            }
            s += string.Format("{0}: \"{1}\"\n", key, value);

            key = StorageKeys.curFlowerGrowthLevel;
            value = "<not set>";
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetInt(key).ToString();
            }
            s += string.Format("{0}: \"{1}\"\n", key, value);

            key = StorageKeys.bestEndlessFlowerGrowthLevel;
            value = "<not set>";
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetInt(key).ToString();
            }
            s += string.Format("{0}: \"{1}\"\n", key, value);

            key = StorageKeys.leaderboardValues;
            value = "<not set>";
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetString(key);
            }
            s += string.Format("{0}: \"{1}\"\n", key, value);

            key = StorageKeys.lastNewRecordName;
            value = "<not set>";
            if (PlayerPrefs.HasKey(key))
            {
                value = PlayerPrefs.GetString(key);
            }
            s += string.Format("{0}: \"{1}\"\n", key, value);

            return s;
        }

        #endregion

        #region Business Logic

        /// <summary>
        /// Separator for the completed-levels string; SetLevelComplete and IsLevelComplete log any
        /// level name that contains it.
        /// </summary>
        static string delimeterLevelNames = ",";
        #endregion
    }


    // This file should also contain all the public storage keys. It's tough to keep track of these otherwise, and storage is a good place to have them
    public class StorageKeys
    {
        // Levels completed: world.levelName (string)
        public static string levelsCompleted = "levels-completed";

        // Music Volume (float)
        public static string musicVolumeLevel = "music-volume";

        // SFX Volume (float)
        public static string sfxVolumeLevel = "sfx-volume";

        // Brightness (float)
        public static string brightnessLevel = "brightness";

        // Current World (int)
        public static string curWorldIndex = "cur-world-index";

        // Current Level (int) (the player's last most recent global level position)
        public static string curLevelIndex = "cur-level-index";

        // Player's "global level" that they're currently on (used to remember where to take the player when
        // they re-open the world selection menu)
        public static string curFlowerGrowthLevel = "cur-flower-growth";

        // Best (endless) global level reached (int)
        // (poor name, I know, but I decided "global level" is an okay substitute for the main levels)
        public static string bestEndlessFlowerGrowthLevel = "best-endless-flower-growth";

        // leaderboard values (json which is parsed)
        public static string leaderboardValues = "leaderboard-values";

        // last new record name (string) (last name the player entered for a new record)
        public static string lastNewRecordName = "last-new-record-name";
    }
}
