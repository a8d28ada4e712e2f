/*
 * Holds the per-level settings as an asset made from the editor's create menu: hero, enemies,
 * ghost abilities, supercharge, win condition, weather and endless mode. Each ConditionalProperty
 * attribute names another field and a value. Its pairs match the toggles and win conditions that
 * DebugText uses to decide which values to print. In the shown code, LaserSpawner reads the laser
 * and darkness values, using laserGhostSpawnFrequency as a Random.Range from x to y. DebugText
 * turns the whole asset into a multi-line text report.
 */
using System.Linq;
using UnityEngine;

namespace NordeNex {
    [CreateAssetMenu(menuName = "Fantom Feast/Level Config")]
    public class LevelConfigSO : ScriptableObject {
        [Header("Hero")]
        public PlayerSpawnPosition playerSpawnPos;
        public float growthMultiplier = 1f;

        // Enemy Waves
        [Header("Enemies")]
        public EnemyConfig[] enemyTypes;
        public float timeBeforeEnemiesSpawn = 2f;
        [Tooltip("A factor to modify how fast/slow the ghosts travel across the screen. Large value is faster.")]
        public float enemyMovementSpeedFactor = 1f;
        [Tooltip("A factor indicating how often new enemies are spawned. Large value is slower.")]
        public float enemySpawnRateFactor = 1f;
        /// <summary>
        /// Optional; DebugText leaves out the boss line when this is null.
        /// </summary>
        public GameObject bossPrefabToSpawn;


        // Ghost Abilities
        [Header("Shield Ghost")]
        public bool shieldGhostEnabled = true;
        [ConditionalProperty("shieldGhostEnabled", true)]
        public Vector2 shieldGhostSpawnFrequency = new Vector2(15f, 30f);        
        [ConditionalProperty("shieldGhostEnabled", true)]
        public Vector2 shieldGhostIdleDuration = new Vector2(10f, 10f);

        [Header("Laser Ghost")]
        public bool laserGhostEnabled = true;
        [ConditionalProperty("laserGhostEnabled", true)]
        public Vector2 laserGhostSpawnFrequency = new Vector2(10f, 20f);
        [ConditionalProperty("laserGhostEnabled", true)]
        public float laserGhostIdleTime = 2.6f;
        [ConditionalProperty("laserGhostEnabled", true)]
        public float laserGhostDangerDuration = 5f;
        [ConditionalProperty("laserGhostEnabled", true)]
        public float laserGhostTriggerMultipleFrequency = 0.2f;

        [Header("Supercharge")]
        public bool superchargeEnabled = true;
        [ConditionalProperty("superchargeEnabled", true)]
        public float superchargeDuration = 30f;
        [ConditionalProperty("superchargeEnabled", true)]
        public float superchargeEnemySpawnRate = 0.1f;
        [ConditionalProperty("superchargeEnabled", true)]
        public int superchargeGhostsRequiredToFill = 5;

        // Win Conditions
        [Header("Win Condition")]
        public WinCondition winCondition;
        [ConditionalProperty("winCondition", "Points")]
        public int numPointsToWin = 1500;
        [ConditionalProperty("winCondition", "SurviveTime")]
        [Tooltip("In seconds")]
        public float timeToSurvive = 30f;
        [ConditionalProperty("winCondition", "EnemyTypeCount")]
        public EnemyType requiredEnemyType;
        [ConditionalProperty("winCondition", "EnemyTypeCount")]
        public bool eatAnyGhostToWin = true;
        [ConditionalProperty("winCondition", "EnemyTypeCount")]
        public int numEnemiesToEat = 10;
        [ConditionalProperty("winCondition", "ReachSize")]
        [Tooltip("A value from 0 to 1")]
        public float sizeToReach = 1f;

        // Weather
        [Header("Weather")]
        public Vector2 weatherEventFrequency = new Vector2(10f, 20f);

        // Wind
        [Header("Wind")]
        public bool windEnabled;
        [ConditionalProperty("windEnabled", true)]
        public Vector2 windDuration = new Vector2(10f, 10f); 
        [ConditionalProperty("windEnabled", true)]
        public WindDirectionType windDirection;
        [ConditionalProperty("windEnabled", true)]
        public Vector2 windStrength = new Vector2(200f, 200f); 

        // Rain
        [Header("Rain")]
        public bool rainEnabled;
        [ConditionalProperty("rainEnabled", true)]
        public Vector2 rainDuration = new Vector2(10f, 10f);
        [ConditionalProperty("rainEnabled", true)]
        public Vector2 rainVisualIntensity = new Vector2(0.5f, 0.5f); 
        [ConditionalProperty("rainEnabled", true)]
        public Vector2 raindropFrequency = new Vector2(0.5f, 1f);  // smaller value is faster
        // -1 or less disables ability to cause raindrops to grow by eating them
        [ConditionalProperty("rainEnabled", true)]
        public float raindropGrowthFactor = -1f;  
        [ConditionalProperty("rainEnabled", true)]
        public Vector2 raindropSpeed = new Vector2(3f, 5f); 

        // Blizzard
        [Header("Blizzard")]
        public bool blizzardEnabled;
        [ConditionalProperty("blizzardEnabled", true)]
        public Vector2 blizzardDuration = new Vector2(10f, 10f); 
        [ConditionalProperty("blizzardEnabled", true)]
        public Vector2 blizzardDeviationAngle = new Vector2(10f, 45f); 
        [ConditionalProperty("blizzardEnabled", true)]
        public bool blizzardAllowMultipleDirs;
        [ConditionalProperty("blizzardEnabled", true)]
        public float blizzardEnemySpawnRateFactor = 1f;

        // Darkness
        [Header("Darkness")]
        public bool darknessEnabled;
        [ConditionalProperty("darknessEnabled", true)]
        public bool darknessShowEnemyAlternativeImage;
        /// <summary>
        /// Passed along with darknessEnabled to each laser endpoint's SetIsDark.
        /// </summary>
        [ConditionalProperty("darknessEnabled", true)]
        public bool darknessShowLaserAlternativeImage;

        [Header("Endless Mode")]
        public bool endlessModeEnabled;

        /// <summary>
        /// Builds the report by string concatenation, one labeled line per value and a blank line
        /// after each section. Toggled sections list their values only when enabled, and the win
        /// section lists only the value for the current condition. Vector2 values use Unity's
        /// default vector formatting.
        /// </summary>
        public string DebugText() {
            string text = string.Empty;
            text += string.Format("Growth Multiplier: {0}\n", growthMultiplier);
            text += string.Format("Player Spawn Pos: {0}\n", playerSpawnPos.ToString());
            text += "\n";
            text += string.Format("Time before enemies spawn: {0}\n", timeBeforeEnemiesSpawn);
            text += string.Format("Enemy Types:\n");
            // One indented line per enemy entry, giving its prefab name and weight.
            foreach (EnemyConfig info in this.enemyTypes) {
                text += string.Format("    {0} with spawn weight {1}\n", info.prefab.name, info.spawnWeight);
            }
            text += string.Format("Enemy movement speed factor: {0}\n", enemyMovementSpeedFactor);
            text += string.Format("Enemy spawn rate factor: {0}\n", enemySpawnRateFactor);
            if (bossPrefabToSpawn != null) {
                text += string.Format("Boss Prefab: {0}\n", bossPrefabToSpawn.name);
            }
            text += "\n";
            text += string.Format("shieldGhostEnabled: {0}\n", shieldGhostEnabled);
            if (shieldGhostEnabled) {
                text += string.Format("shieldGhostSpawnFrequency: {0}\n", shieldGhostSpawnFrequency);
                text += string.Format("shieldGhostIdleDuration: {0}\n", shieldGhostIdleDuration);
            }
            text += "\n";
            text += string.Format("laserGhostEnabled: {0}\n", laserGhostEnabled);
            if (laserGhostEnabled) {
                text += string.Format("laserGhostSpawnFrequency: {0}\n", laserGhostSpawnFrequency);
                text += string.Format("laserGhostIdleTime: {0}\n", laserGhostIdleTime);
                text += string.Format("laserGhostDangerDuration: {0}\n", laserGhostDangerDuration);
                text += string.Format("laserGhostTriggerMultipleFrequency: {0}\n", laserGhostTriggerMultipleFrequency);
            }
            text += "\n";
            text += string.Format("superchargeEnabled: {0}\n", superchargeEnabled);
            if (superchargeEnabled) {
                text += string.Format("superchargeDuration: {0}\n", superchargeDuration);
                text += string.Format("superchargeEnemySpawnRate: {0}\n", superchargeEnemySpawnRate);
                text += string.Format("superchargeGhostsRequiredToFill: {0}\n", superchargeGhostsRequiredToFill);
            }
            text += "\n";
            text += string.Format("Win Condition: {0}\n", this.winCondition.ToString());
            // Exactly one branch applies; a condition not listed here prints only its name.
            if (this.winCondition == WinCondition.Points) {
                text += string.Format("Points: {0}\n", numPointsToWin);    
            } else if (winCondition == WinCondition.SurviveTime) {
                text += string.Format("Time to Survive: {0}\n", timeToSurvive);
            } else if (winCondition == WinCondition.EnemyTypeCount) {
                text += string.Format("Num ghosts: {0}\n", numEnemiesToEat);
                if (eatAnyGhostToWin) {
                    text += string.Format("Any ghost counts\n", eatAnyGhostToWin);
                } else {
                    text += string.Format("Specific enemy: {0}\n", requiredEnemyType.ToString());
                }
            } else if (winCondition == WinCondition.ReachSize) {
                text += string.Format("Reach Size: {0}\n", sizeToReach);    
            }
            text += "\n";
            text += string.Format("weatherEventFrequency: {0}\n", weatherEventFrequency);
            text += "\n";
            text += string.Format("windEnabled: {0}\n", windEnabled);
            if (windEnabled) {
                text += string.Format("windDuration: {0}\n", windDuration);
                text += string.Format("windDirection: {0}\n", windDirection.ToString());
                text += string.Format("windStrength: {0}\n", windStrength);
            }
            text += "\n";
            text += string.Format("rainEnabled: {0}\n", rainEnabled);
            if (rainEnabled) {
                text += string.Format("rainDuration: {0}\n", rainDuration);
                text += string.Format("rainVisualIntensity: {0}\n", rainVisualIntensity);
                text += string.Format("raindropFrequency: {0}\n", raindropFrequency);
                text += string.Format("raindropGrowthFactor: {0}\n", raindropGrowthFactor);
                text += string.Format("raindropSpeed: {0}\n", raindropSpeed);
            }
            text += "\n";
            text += string.Format("blizzardEnabled: {0}\n", blizzardEnabled);
            if (blizzardEnabled) {
                text += string.Format("blizzardDuration: {0}\n", blizzardDuration);
                text += string.Format("blizzardDeviationAngle: {0}\n", blizzardDeviationAngle);
                text += string.Format("blizzardAllowMultipleDirs: {0}\n", blizzardAllowMultipleDirs);
                text += string.Format("blizzardEnemySpawnRateFactor: {0}\n", blizzardEnemySpawnRateFactor);
            }
            text += "\n";
            text += string.Format("darknessEnabled: {0}\n", darknessEnabled);
            if (darknessEnabled) {
                text += string.Format("darknessShowEnemyAlternativeImage: {0}\n", darknessShowEnemyAlternativeImage);
                text += string.Format("darknessShowLaserAlternativeImage: {0}\n", darknessShowLaserAlternativeImage);
            }
            text += "\n";
            return text;
        }
    }

    [System.Serializable]
    public class EnemyConfig {
        public int spawnWeight;
        public GameObject prefab;
    }
}
