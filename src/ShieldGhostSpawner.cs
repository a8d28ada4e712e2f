/*
 * Spawns a shield powerup at random intervals while turned on, using a coroutine whose wait comes
 * from the current level config's shieldGhostSpawnFrequency range. A spawn is skipped when the
 * player already has a shield or the last spawned shield object still exists. Spawning goes
 * through EnemySpawnerBehavior, then initialises the ShieldPowerup with a random x between the two
 * stop-region transforms. TurnOff stops the coroutine and deletes every ShieldPowerup in the
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NordeNex
{
    public class ShieldGhostSpawner : MonoBehaviour
    {
        public static ShieldGhostSpawner Instance;

        public GameObject shieldPowerupPrefab;
        public Transform stopRegionLeft;
        public Transform stopRegionRight;
        public bool enableLogging;

        [Header("Runtime")]
        public bool isOn;

        IEnumerator runningCoroutine;
        GameObject currentShieldGhostOnField;

        /// <summary>
        /// Returns null when there is no manager or current game, and the coroutine reads it
        /// without a check, so a game must be running while the spawner is on.
        /// </summary>
        private LevelConfigSO levelConfig
        {
            get
            {
                if (GhostGameManager.Instance == null || GhostGameManager.Instance.curGame == null)
                {
                    return null;
                }
                return GhostGameManager.Instance.curGame.levelConfig;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Each call starts another coroutine and keeps only the newest handle for TurnOff to stop.
        /// </summary>
        public void TurnOn()
        {
            Debug.Log(enableLogging, "ShieldGhostSpawner: TurnOn");

            isOn = true;
            runningCoroutine = RunningCoroutine();
            StartCoroutine(runningCoroutine);
        }

        public void TurnOff()
        {
            Debug.Log(enableLogging, "ShieldGhostSpawner: TurnOff");

            isOn = false;
            if (runningCoroutine != null)
            {
                StopCoroutine(runningCoroutine);
                runningCoroutine = null;
            }

            // Delete any left over shield instances
            Util.DeleteObjectsOfType<ShieldPowerup>();
        }

        IEnumerator RunningCoroutine()
        {
            while (true)
            {
                // Unity's float Random.Range includes both ends, so a range of (5, 10) waits
                // anywhere from 5 to 10 seconds.
                float waitTime = Random.Range(levelConfig.shieldGhostSpawnFrequency.x, levelConfig.shieldGhostSpawnFrequency.y);
                Debug.Log(enableLogging, "ShieldGhostSpawner: Waiting {0} seconds to spawn", waitTime);
                yield return new WaitForSeconds(waitTime);

                if (isOn)
                {
                    bool canShieldSpawn = true;

                    if (GhostGameManager.Instance.curGame.hasShield)
                    {
                        canShieldSpawn = false;
                        Debug.Log(enableLogging, "ShieldGhostSpawner: Skipping shield spawn because player has shield");
                    }

                    // A destroyed Unity object compares equal to null, so once the previous shield
                    // ghost is gone a new one can spawn.
                    if (currentShieldGhostOnField != null)
                    {
                        canShieldSpawn = false;
                        Debug.Log(enableLogging, "ShieldGhostSpawner: Skipping shield spawn because shield ghost is on field");
                    }

                    if (canShieldSpawn)
                    {
                        currentShieldGhostOnField = SpawnShieldGhost();
                        Debug.Log(enableLogging, "ShieldGhostSpawner: Spawning shield ghost");
                    }
                }
            }
        }

        GameObject SpawnShieldGhost()
        {
            float xPos = Random.Range(stopRegionLeft.position.x, stopRegionRight.position.x);

            Vector3 scale = shieldPowerupPrefab.transform.localScale;
            GameObject go = EnemySpawnerBehavior.Instance.SpawnThisMonster(shieldPowerupPrefab, false, scale.x, scale.y);

            ShieldPowerup sp = go.GetSafeComponent<ShieldPowerup>();
            sp.Initialize(xPos);

            return go;
        }
    }
}
