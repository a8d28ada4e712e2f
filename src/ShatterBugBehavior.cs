/*
 * An enemy that is never supercharged and, when killed, leaves an explosion object at its
 * position.
 */
using UnityEngine;

namespace NordeNex
{
	public class ShatterBugBehavior : EnemyBaseBehavior
	{
        [Header("Shatter Bug Settings")]
        public GameObject explosionMaskPrefab;

        public override void Initialize(Vector3 direction, bool isSupercharge, bool isDark)
        {
            // Passes false whatever supercharge was requested, so this enemy never shows the
            // supercharge effect.
            base.Initialize(direction, false, isDark);
        }

        public override void Kill()
        {
            base.Kill();
            this.CreateExplosion();
        }

        private void CreateExplosion()
        {
            // Created with the prefab's default placement, then moved to where the bug died.
            GameObject explosion = GameObject.Instantiate(explosionMaskPrefab);
            explosion.transform.position = this.gameObject.transform.position;
        }



	}
}
