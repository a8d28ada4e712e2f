/*
 * Static access to the config profile held by the scene's ConfigManager. Each property first calls
 * VerifyConfig, which only logs errors when the manager, its asset, or the game, test or demo
 * section is missing. The property then reads the value straight from
 * ConfigManager.Instance.config. Logging does not stop that read, so ConfigManager must have run
 * Awake before any property is used.
 */
namespace NordeNex {
    public class Config {
        /// <summary>
        /// The two early returns stop checks that would dereference a null object. The three
        /// section checks don't return, so each missing section gets its own log.
        /// </summary>
        static void VerifyConfig() {
            if (ConfigManager.Instance == null) {
                Debug.LogError("ConfigManager.Instance doesn't exist. Does ConfigManager component exist on any objects in the scene?");
                return;
            }

            if (ConfigManager.Instance.config == null) {
                Debug.LogError("ConfigManager.Instance.config doesn't exist. Drag a config object into the inspector property on \"{0}\"", ConfigManager.Instance.gameObject.GetFullName());
                return;
            }

            // 
            // Check for required config values
            // 
            if (ConfigManager.Instance.config.gameConfig == null) {
                Debug.LogError("ConfigManager.Instance.config.gameConfig doesn't exist. Fill in the values on the active config profile: \"{0}\""
					, ConfigManager.Instance.config.name);
            }

            if (ConfigManager.Instance.config.testConfig == null) {
                Debug.LogError("ConfigManager.Instance.config.testConfig doesn't exist. Fill in the values on the active config profile: \"{0}\""
					, ConfigManager.Instance.config.name);
            }

            if (ConfigManager.Instance.config.demoConfig == null) {
                Debug.LogError("ConfigManager.Instance.config.demoConfig doesn't exist. Fill in the values on the active config profile: \"{0}\""
					, ConfigManager.Instance.config.name);
            }
        }


        #region Quick way to access config entries
        /// <summary>
        /// Verification runs again on every access, so frequent reads repeat all the checks.
        /// </summary>
        public static GameConfig game {
            get {
                VerifyConfig();
                return ConfigManager.Instance.config.gameConfig;
            }
        }

        /// <summary>
        /// The enable flags are separate from the sections, so callers pair testConfigEnabled with
        /// test before acting on a test setting.
        /// </summary>
        public static bool testConfigEnabled {
            get {
                VerifyConfig();
                return ConfigManager.Instance.config.enableTestConfig;
            }
        }

        public static TestConfig test {
            get {
                VerifyConfig();
                return ConfigManager.Instance.config.testConfig;
            }
        }

        public static bool demoConfigEnabled {
            get {
                VerifyConfig();
                return ConfigManager.Instance.config.enableDemoConfig;
            }
        }

        public static DemoConfig demo {
            get {
                VerifyConfig();
                return ConfigManager.Instance.config.demoConfig;
            }
        }
        #endregion
    }

    [System.Serializable]
    public class DemoConfig {
        public bool placeholderSetting = true;
    }
}
