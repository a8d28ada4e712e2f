/*
 * Base behaviour for enemies. Initialize sets facing, supercharge state and darkness masking after
 * spawning, and Update moves the enemy each frame along direction at xSpeed. The spawner calls
 * Initialize and then scales xSpeed, and blizzard changes rewrite direction on live enemies.
 * Subclasses override Initialize, Move or Kill.
 */
using UnityEngine;

namespace NordeNex
{
    public class EnemyBaseBehavior : MonoBehaviour
    {
        public EnemyType enemyType;
        public AudioClipSettings deathSound;
        public bool alwaysDefaultSize;
        public bool moveInSineWave;
        public GameObject showInDarkObject;

        [Header("Supercharge")]
        public bool supportsSupercharge;

        public GameObject superchargeEffectObject;

        [Header("Runtime")]
        public bool isSupercharge;
        public bool isKilled;
        public float xSpeed = 3;
        public int score = 10;

        public float growthFactor = 1;
        public Vector3 direction = Vector3.zero;

		/// <summary>
		/// Returns null when there is no game manager or current game.
		/// </summary>
		LevelConfigSO levelConfig {
			get {
				if (GhostGameManager.Instance == null || GhostGameManager.Instance.curGame == null) {
					return null;
				}
				return GhostGameManager.Instance.curGame.levelConfig;
			}
		}

        // Update is called once per frame
        void Update()
        {
            this.Move();
        }

        public virtual void Initialize(Vector3 direction, bool isSupercharge, bool isDark)
        {
            this.direction = direction.normalized;
            // Negating the x scale mirrors the sprite for left-moving enemies. Each such call
            // flips it again, so Initialize is meant to run once.
            if (direction.x < 0) {
                transform.localScale = new Vector3(transform.localScale.x * -1,
                                                   transform.localScale.y,
                                                   transform.localScale.z);
            }

            if (!supportsSupercharge) {
                isSupercharge = false;
            }

            this.isSupercharge = isSupercharge;

            if (superchargeEffectObject != null) {
                superchargeEffectObject.SetActive(isSupercharge);
            }

			if (superchargeEffectObject == null && this.isSupercharge) {
				Debug.LogError("Enemy should be supercharged, but superchargeEffectObject is null! \"{0}\"", gameObject.GetFullName());
			}

			// On dark levels the sprite renders only inside sprite masks.
			SpriteMaskInteraction maskInteraction = isDark ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
			GetComponent<SpriteRenderer>().maskInteraction = maskInteraction;
			if (showInDarkObject != null) {
				// This reads the current level config, so it expects a running game whenever
				// showInDarkObject is set.
				if (levelConfig.darknessShowEnemyAlternativeImage) {
					showInDarkObject.SetActive(isDark);
				} else {
	                showInDarkObject.SetActive(false);
				}
			}
        }

        public virtual void Move()
        {
            // Because direction is normalized, the enemy covers xSpeed units per second, for
            // example 3.
            Vector3 delta = this.direction * this.xSpeed * Time.deltaTime;

            if (moveInSineWave) {
                // Adds at most 1 unit per second of vertical drift. The phase comes from
                // Time.time, so all sine-moving enemies bob in step.
                float dy = Mathf.Sin(Time.time) * Time.deltaTime;
                delta.y += dy;
            }

            this.MoveTransform(delta);
        }

        public virtual void Kill()
        {
            // Sets the kill flag and plays the death sound through AudioManager with the clip's
            // volume scale.
            this.isKilled = true;
            AudioManager.Instance.PlayOneShot(this.deathSound.audioClip, true, this.deathSound.volumeScale);
        }

        void MoveTransform(Vector3 delta)
        {
            Vector3 position = this.gameObject.transform.position + delta;
            this.gameObject.transform.position = position;
        }
    }
}
