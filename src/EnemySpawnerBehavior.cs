using UnityEngine;
using System.Collections;

namespace NordeNex
{
    public class EnemySpawnerBehavior : MonoBehaviour
    {
        public static EnemySpawnerBehavior Instance;
        public bool SpawnerEnabled = false;

        // Configurables
        public float minZOrder = 0.0f;
        public float maxZOrder = 0.1f;
        public int zOrderSteps = 100;

        [Header("Runtime")]
        public bool blizzardIsOn = false;

        int nextZOrderIndex = 0;
        Vector2 angleDeviation = Vector2.zero;
        float xRange = 10;
        float yRange = 5;

		LevelConfigSO levelConfig {
			get {
				if (GhostGameManager.Instance == null || GhostGameManager.Instance.curGame == null) {
					return null;
				}
				return GhostGameManager.Instance.curGame.levelConfig;
			}
		}

        void Awake()
        {
            Instance = this;
        }

        // Use this for initialization
        void Start()
        {
            StartCoroutine(SpawnMonsters());
        }

        IEnumerator SpawnMonsters()
        {
			// Loops for the life of the spawner; the wait always runs, so a disabled spawner polls
			// at the spawn interval.
			for (; ; ) {

                if (SpawnerEnabled) {
					bool disableGhosts = Config.testConfigEnabled && Config.test.disableGhosts;
					if (!disableGhosts) {
	                	SpawnMonster();
					}
                }

                // 
                // Wait based on number of modifiers
                // 
                float waitTime = Config.game.timeBetweenEnemies;
                if (levelConfig != null) {
                    waitTime *= levelConfig.enemySpawnRateFactor;
                }

                if (levelConfig != null && levelConfig.blizzardEnabled && this.blizzardIsOn) {
                    // Applies only while the level allows a blizzard and one is currently active.
                    waitTime *= levelConfig.blizzardEnemySpawnRateFactor; // can make this faster or slower
                }

                if (GhostGameManager.Instance != null && GhostGameManager.Instance.curGame != null && GhostGameManager.Instance.curGame.player != null) {
                    // Hero size ratio determines wait time
                    float heroSizeRatio = GhostGameManager.Instance.GetPlayerFullSizeRatio();

                    if (heroSizeRatio >= Config.game.sizeToIncreaseSpawnRate) {
                        waitTime *= Config.game.bigHeroSpawnRateIncrease; // This will have a value less than 1 to make things faster
                    }
                }

                yield return new WaitForSeconds(waitTime);
            }
        }

        public void EnableSpawner(bool enableSpawner)
        {
            this.SpawnerEnabled = enableSpawner;
        }

        // The blizzard level calls this to change the direction of ghost movement. 
        public void SetBlizzardAngleDeviation(bool blizzardIsOn, Vector2 angle, bool applyToExistingEnemies)
        {
            // The blizzard flag and angle are stored even when existing enemies are left
            // unchanged; new spawns always use them.
            this.blizzardIsOn = blizzardIsOn;
            this.angleDeviation = angle;

            // Update existing monsters
            if (applyToExistingEnemies) {
                EnemyBaseBehavior[] enemies = FindObjectsOfType<EnemyBaseBehavior>();
                for (int i = 0; i < enemies.Length; i++) {
                    EnemyBaseBehavior enemy = enemies[i];

                    // Each enemy draws its own random angle, and its y is first reset to zero, so
                    // earlier deviation is replaced rather than accumulated.
                    enemy.direction = AdjustDirection(enemy.direction);
                }
            }
        }


        // Get the appropriate list of enemy prefabs
        EnemyConfig[] GetCurrentEnemyTypes()
        {
            // Needs a current game; levelConfig is null otherwise.
            return levelConfig.enemyTypes;
        }

        void VerifyEnemyTypes()
        {
            EnemyConfig[] enemyTypes = GetCurrentEnemyTypes();
            foreach (EnemyConfig enemyConfig in enemyTypes) {
                EnemyBaseBehavior baseBehavior = enemyConfig.prefab.GetComponent<EnemyBaseBehavior>();
                if (baseBehavior == null) {
                    Debug.LogWarning("Enemy is missing EnemyBaseBehavior: \"" + enemyConfig.prefab.name + "\"");
                }
            }
        }

        void SpawnMonster()
        {
            // Choose random index, weighted by spawnWeight
            int index = SelectRandomEnemyIndex();

            GameObject prefab = GetCurrentEnemyTypes()[index].prefab;

            // Determine a random size for new monster;
            float min = Config.game.enemySpawnMinScaleFactor;
            float max = Config.game.enemySpawnMaxScaleFactor;

            // If the player is below a certain size, then spawn smaller enemies to help them
            // get a kickstart when starting.
            if (GhostGameManager.Instance.GetPlayerFullSizeRatio() < Config.game.playerAssistSize) {
                max = Config.game.enemySpawnAssistMaxScaleFactor;
            }

            // Uniform scale, so enemies keep their aspect ratio.
            float xScale = UnityEngine.Random.Range(min, max);
            float yScale = xScale;

            bool isSupercharge = false;

            if (levelConfig.superchargeEnabled) {
                // A draw in 0-1 below the rate marks the enemy supercharged: a rate of 0.25 gives
                // about one in four.
                isSupercharge = UnityEngine.Random.Range(0f, 1f) < levelConfig.superchargeEnemySpawnRate;
            }

            SpawnThisMonster(prefab, isSupercharge, xScale, yScale);
        }

        public GameObject SpawnThisMonster(GameObject prefab, bool isSupercharge, float xScale, float yScale)
        {
            // Determine a random source by which the enemy is coming INTO the scene
            bool fromLeftToRight = (UnityEngine.Random.Range(0, 2) == 0);
            Vector3 direction = fromLeftToRight ? Vector3.right : Vector3.left;

            direction = AdjustDirection(direction);

            // Determine where the enemy will start off-screen
            float xStart = direction.x > 0 ? -xRange : xRange;
            MinMaxValue yMinMax = new MinMaxValue(-yRange, yRange);
            // Upward movers start in the lower half and downward movers in the upper half, so they
            // cross the middle instead of leaving early.
            if (direction.y > 0) {
                yMinMax.max = 0;
            } else if (direction.y < 0) {
                yMinMax.min = 0;
            }

            // Note: it's best to set each z order uniquely to avoid z fighting
            float zOrderStepSize = (this.maxZOrder - this.minZOrder) / this.zOrderSteps;
            float zOrder = zOrderStepSize * this.nextZOrderIndex;
            this.nextZOrderIndex = (this.nextZOrderIndex + 1) % this.zOrderSteps;

            // Instantiate new monster
            Vector3 pos = new Vector3(xStart, yMinMax.RandomValue(), zOrder);

            GameObject enemyObject = GameObject.Instantiate(prefab, pos, Quaternion.identity);

            // Define size of enemy
            EnemyBaseBehavior enemyBehavior = enemyObject.GetComponent<EnemyBaseBehavior>();
            // Default-size enemies keep their prefab scale and skip the similar-size adjustment.
            if (!enemyBehavior.alwaysDefaultSize)
            {
                Vector3 newEnemyScale = new Vector3(xScale, yScale, 1);
                enemyObject.transform.localScale = newEnemyScale;

                // To help the player have a more colorful experience, try to vary the sizes of the spawned
                // enemies. Also, when the player has gotten really big, then there is a diminishing returns
                // on continuing to eat smaller and smaller enemies. When this happens, try to vary the pace
                // at which the player grows. Use a threshold to determine if an enemy is ~ the same
                // size as the player.
                float heightRatio = GhostGameManager.Instance.GetHeightRatio(GhostGameManager.Instance.curGame.player, enemyObject, false);

                float enemySimiliarSizeThreshold = 0.4f;
                // A height ratio within 0.4 of 1 counts as similar size, so any ratio between 0.6
                // and 1.4 triggers a change.
                if (Mathf.Abs(1 - heightRatio) < enemySimiliarSizeThreshold) {
                    // Player is big, so when spawning a similar-sized enemy, either make it significantly
                    // bigger or smaller, never below the smallest spawn size

                    bool decreaseSize = UnityEngine.Random.Range(0, 2) == 0;
                    float sizeChange = Config.game.enemySimilarSizeChangeScaleFactor;
                    if (decreaseSize) {
                        sizeChange *= -1;
                    }

                    newEnemyScale.x = Mathf.Max(newEnemyScale.x + sizeChange, Config.game.enemySpawnMinScaleFactor);
                    newEnemyScale.y = Mathf.Max(newEnemyScale.y + sizeChange, Config.game.enemySpawnMinScaleFactor);
                    enemyObject.transform.localScale = newEnemyScale;
                }
            }

            // Initialize runs after scaling because it negates the x scale of leftward movers;
            // doing it earlier would lose the flip.
            enemyBehavior.Initialize(direction, isSupercharge, levelConfig.darknessEnabled);

            // Note: Multiply xSpeed by levelConfig.enemyMovementSpeedFactor so that we default to current speed
            enemyBehavior.xSpeed *= levelConfig.enemyMovementSpeedFactor;

            return enemyObject;
        }

        Vector3 AdjustDirection(Vector3 direction)
        {
            // The y component is discarded, so any deviation is measured from pure horizontal.
            direction.y = 0;
            direction = direction.normalized;
            if (angleDeviation != Vector2.zero) {
                bool clockwise = (UnityEngine.Random.Range(0, 2) == 0);
                int signOfAngle = clockwise ? -1 : 1;
                // Picks an angle within the angleDeviation range, rotating about z either way with
                // equal odds.
                float angle = angleDeviation.Random();

                // Adjust direction vector
                direction = Quaternion.Euler(0, 0, signOfAngle * angle) * direction;
            }
            return direction;
        }

        int SelectRandomEnemyIndex()
        {
            EnemyConfig[] enemyTypes = GetCurrentEnemyTypes();

            int enemyIndex = -1;

            int totalWeight = 0;
            foreach (EnemyConfig enemyConfig in enemyTypes) {
                totalWeight += enemyConfig.spawnWeight;
            }

            // Picks 1 to totalWeight inclusive; with weights 3 and 1, values 1-3 pick index 0 and
            // 4 picks index 1.
            int num = UnityEngine.Random.Range(1, totalWeight + 1);

            int sum = 0;
            for (int i = 0; i < enemyTypes.Length; i++) {
                EnemyConfig enemyType = enemyTypes[i];
                sum += enemyType.spawnWeight;
                if (num <= sum) {
                    enemyIndex = i;
                    break;
                }
            }

            // Stays -1 if every weight is zero or the list is empty, and the caller then indexes
            // out of range.
            return enemyIndex;
        }
    }

}
