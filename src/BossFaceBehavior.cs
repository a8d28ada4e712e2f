/*
 * Fires projectiles at the player after an initial delay, in bursts followed by pauses. Start
 * launches the AttackPlayer coroutine. The coroutine counts every tick in shotNumber but calls
 * FireProjectile only on the firing ticks of each cycle. FireProjectile spawns a projectile a set
 * distance out from the boss, aimed at the player.
 */
using System.Collections;
using UnityEngine;

namespace NordeNex
{
	public class BossFaceBehavior : EnemyBaseBehavior
	{
        public float initialDelay = 5f;
        public float fireRate = 0.4f;
        public GameObject projectilePrefab;
        public float spawnDistanceFromCenter;
        public int shotsInARow = 5;
        public int shotsToSkip = 3;
        private int shotNumber = 0;

        void Start ()
        {
            StartCoroutine (AttackPlayer ());
        }

        void Update ()
        {
	
        }

        IEnumerator AttackPlayer ()
        {
            yield return new WaitForSeconds (initialDelay);

            for (; ; ) {
                int cycleLength = shotsInARow + shotsToSkip;
                // With the defaults 5 and 3, cycleLength is 8, so ticks 0 to 4 fire and ticks 5 to
                // 7 are silent, one tick every fireRate seconds.
                if (shotNumber % cycleLength < shotsInARow) {
                    FireProjectile ();
                }
                shotNumber++;
                yield return new WaitForSeconds (fireRate);
            }
        }

        void FireProjectile ()
        {
            // With no player, the tick passes without a shot, but shotNumber still advances, so
            // the burst pattern keeps its timing.
            if (PlayerBehavior.Instance == null) {
                return;
            }
            Vector3 targetPosition = PlayerBehavior.Instance.transform.position;
            Vector3 fromBossToPlayer = (targetPosition - transform.position).normalized;

            // The spawn point sits spawnDistanceFromCenter along the line to the player, so the
            // projectile appears at the boss's edge rather than its centre.
            Vector3 spawnLocation = transform.position + fromBossToPlayer * this.spawnDistanceFromCenter;

            GameObject projectileObject = GameObject.Instantiate (this.projectilePrefab, spawnLocation, Quaternion.identity);
            SlowProjectile projectile = projectileObject.GetSafeComponent<SlowProjectile> ();
            projectile.SetDirection (fromBossToPlayer);
        }
	}
}
