/*
 * Serializable data edited in the inspector: game tuning, version history and test switches.
 * Config.game and Config.test return these objects.
 */
using UnityEngine;

namespace NordeNex {
    [System.Serializable]
    public class GameConfig {
        [Header("Version")]
        public string clientVersion = string.Empty;
        /// <summary>
        /// Each entry pairs a version string with date and comment text, all empty by default.
        /// </summary>
        public VersionHistory[] clientVersionHistory;

        [Header("Hero")]
         public float growthRate = 0.2f;
         public float shieldBreakRecoveryTime = 2f;
         public bool shieldBlocksShrinking = false;
         public bool useTrailForSupercharge = true;
         public float superchargeLightBoost = 1.1f;

        [Header("Enemies")]
         public float timeBetweenEnemies = 1f;
         public float sizeToIncreaseSpawnRate = 0.4f;

        [Tooltip("This will be multiplied with the current wait time between enemies. A value less than 1 will make things faster.")]
         public float bigHeroSpawnRateIncrease = 0.7f; // multiply TimeBetweenEnemies by this value when Hero is huge
         /// <summary>
         /// Spawned enemies get a uniform random scale between these bounds. While the player's
         /// size ratio is below playerAssistSize (0.11), the upper bound drops to
         /// enemySpawnAssistMaxScaleFactor (0.8).
         /// </summary>
         public float enemySpawnMinScaleFactor = 0.5f;
         public float enemySpawnMaxScaleFactor = 2.5f;

         [Tooltip("If player is smaller than this size, then we spawn more tiny enemies to help them get started.")]
         public float playerAssistSize = 0.11f;

         public float enemySpawnAssistMaxScaleFactor = 0.8f;

         /// <summary>
         /// When a new enemy is within 40% of the player's height, the spawner adds or subtracts
         /// enemySimilarSizeChangeScaleFactor on both axes, never going below
         /// enemySpawnMinScaleFactor. For example, scale 1.2 becomes 3.2 or 0.5.
         /// </summary>
         public float enemySimiliarSizeThreshold = 0.04f;

         // If an enemy is about the same size as the player, then
         // change the enemy's scale by this much
         public float enemySimilarSizeChangeScaleFactor = 2f;
         public float eatenShrinkTime = 0.2f;

        [Header("Rain")]
         public float sizeToReduceRaindropFrequency = 0.33f;
         public Vector2 reducedRaindropFrequency = new Vector2(1.5f, 1.5f);

        [Header("Menu")]
         public bool menuFlowersUseEndlessMode = true;

        [Header("Leaderboard")]
         public string defaultNewRecordName = "Fantom";
    }

	[System.Serializable]
	public class VersionHistory {
		public string version = string.Empty;
		public string date = string.Empty;
		public string comment = string.Empty;
	}

    [System.Serializable]
    public class TestConfig {
         /// <summary>
         /// The spawner skips spawning only when enableTestConfig on the profile is also true.
         /// </summary>
         public bool disableGhosts;
         public bool playerInvincible;
         public bool winAllGhostCollisions;
         public bool logTelemetryToFile;
         public float bonusGrowthMultiplier = 1;

        [Tooltip("If non-empty, language code will be applied.")]
         public string forceLanguageCode = string.Empty;
         public int endlessModeStartLevel;

         public bool showWorldMapDebugUI = true;
         public bool skipSplashScreen = true;

         public bool allowWorldMapTraversal = true;
    }
}
