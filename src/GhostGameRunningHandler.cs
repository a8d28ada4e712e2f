/*
 * Decides what happens when the player's trigger touches enemies, lasers, slow projectiles,
 * raindrops and laser warning zones, and expires timed supercharge and post-shield recovery
 * states. PlayerOnTriggerEnter compares collider heights to choose between eating an enemy (score,
 * kill counts, supercharge fill, growth, win check) or losing the shield or the game. All game
 * state lives in the manager's current game values and is read through curGame on each access.
 * UpdateActions must be called regularly, since both expiries are found by polling Time.time. When
 * recovery ends, checkIfInsideTriggers makes the next trigger-stay replay the enter logic for
 * objects already overlapping.
 */
using System;
using System.Linq;
using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// Tracks collisions and hit testing and game over for the player
    /// </summary>
    public class GhostGameRunningHandler
    {
        private GhostGameManager gameManager;
        private GhostGameStartStopHandler gameStartStopHandler;
        private bool debugShowCollisionInfo;
        /// <summary>
        /// Played once when a supercharge boost starts.
        /// </summary>
        private AudioClipSettings playerEarnedSupercharge;

        public GhostGameRunningHandler(GhostGameManager gameManager, GhostGameStartStopHandler gameStartStopHandler, bool debugShowCollisionInfo, AudioClipSettings playerEarnedSupercharge)
        {
            this.gameManager = gameManager;
            this.gameStartStopHandler = gameStartStopHandler;
            this.debugShowCollisionInfo = debugShowCollisionInfo;
            this.playerEarnedSupercharge = playerEarnedSupercharge;
        }

        /// <summary>
        /// Read through the manager on every use, so replacing the manager's game values needs no
        /// rebuild of this handler; the two Check methods guard against it being null.
        /// </summary>
        private CurrentGameValues curGame => gameManager.curGame;

        /// <summary>
        /// Supercharge expiry is checked before recovery expiry; both compare against Time.time.
        /// </summary>
        public void UpdateActions()
        {
            CheckRemoveSupercharge();
            CheckRemoveRecoveryTime();
        }
        /// <summary>
        /// Returns player height divided by the other object's height. It starts from sprite rect
        /// height times the absolute local y scale, then switches both heights to world-space
        /// collider bounds when the other object has a Collider2D. For example, bounds of 2 and 1.6
        /// give 1.25, so the player wins. The other object needs a SpriteRenderer with a sprite,
        /// since it is read before the collider check.
        /// </summary>
        public float GetHeightRatio(PlayerBehavior player, GameObject other, bool includeInLog)
        {
            // Math.Abs keeps flipped objects with negative y scale at a positive height.
            float playerHeight = (player.mySpriteRenderer.sprite.rect.size.y) * Math.Abs(player.transform.localScale.y);
            float otherHeight = (other.GetComponent<SpriteRenderer>().sprite.rect.size.y) * Math.Abs(other.gameObject.transform.localScale.y);
            Collider2D otherCollider = other.GetComponent<Collider2D>();
            if (otherCollider != null)
            {
                otherHeight = otherCollider.bounds.size.y;
                playerHeight = player.gameObject.GetComponent<Collider2D>().bounds.size.y;
            }

            if (includeInLog)
            {
                Debug.Log(debugShowCollisionInfo, $"Heights: Player={playerHeight}, Enemy={otherHeight}");
            }
            return playerHeight / otherHeight;
        }

        /// <summary>
        /// Acts only while checkIfInsideTriggers is set, replaying enter logic for objects the
        /// player already overlaps. The flag is cleared through a delayed callback rather than at
        /// once, so further stay calls made before the callback runs are replayed too.
        /// </summary>
        public void PlayerOnTriggerStay(PlayerBehavior player, Collider2D other)
        {
            if (curGame.checkIfInsideTriggers)
            {
                Debug.Log("PlayerOnTriggerStay: other: \"{0}\"", other.gameObject.GetFullName());
                PlayerOnTriggerEnter(player, other);
                Util.ExecuteCallbackAfterDelay(gameManager, () => curGame.checkIfInsideTriggers = false, 0f);
            }
        }

        /// <summary>
        /// Leaving a warning zone returns the mouth to the happy closed state that entering one
        /// replaced.
        /// </summary>
        public void PlayerOnTriggerExit(PlayerBehavior player, Collider2D other)
        {
            LaserWarningZone zone = other.gameObject.GetComponent<LaserWarningZone>();
            if (zone != null)
            {
                PlayerBehavior.Instance.SetPlayerAnimationState(PlayerBehavior.mouthStateHappyClosedMouth);
            }
        }

        /// <summary>
        /// Each component check is independent, so an object carrying several of these components
        /// is handled by every matching block in turn.
        /// </summary>
        public void PlayerOnTriggerEnter(PlayerBehavior player, Collider2D other)
        {
            EnemyBaseBehavior enemyBehavior = other.gameObject.GetComponent<EnemyBaseBehavior>();
            // "Enemies" behavior, e.g. this is for enemy enter trigger
            if (enemyBehavior != null)
            {
                float heightRatio = GetHeightRatio(player, other.gameObject, true);
                // Equal heights, a ratio of exactly 1, count as a win.
                bool winCollision = heightRatio >= 1f;
                LaserEndpoint endpoint = other.gameObject.GetComponent<LaserEndpoint>();
                // You can't eat a dangerous laser endpoint
                if(endpoint != null && endpoint.isDangerous)
                {
                    winCollision = false;
                }
                // Cheat config enabled
                if (Config.testConfigEnabled && Config.test.winAllGhostCollisions)
                {
                    winCollision = true;
                }
                if (winCollision)
                {
                    ShieldPowerup shield = other.gameObject.GetComponent<ShieldPowerup>();
                    // A shield is granted only when none is held; a shield pickup met while
                    // shielded is still eaten as an enemy.
                    if(shield != null && !curGame.hasShield)
                    {
                        Telemetry.LogEvent(TelemetryCategory.Gameplay, "Earned shield");
                        curGame.hasShield = true;
                        curGame.player.UpdateShield(true);
                    }

                    // The enemy-to-player ratio is passed as the growth ratio. For example, a
                    // ratio of 1.25 becomes 0.8, so smaller prey give less growth.
                    float heightRatioInverse = 1f / heightRatio;
                    HandlePlayerWinCollision(enemyBehavior, true, heightRatioInverse);
                    if(endpoint != null)
                    {
                        LaserSpawner.Instance.EndpointEaten(endpoint.gameObject.GetInstanceID());
                    }
                }
                else if (!curGame.isRecovering)
                {
                    // Hit enemy = trigger loseScreen
                    if (curGame.hasShield)
                    {
                        // The shield absorbs the hit and starts a recovery period instead of
                        // ending the game.
                        LoseShield("bigger enemy");
                    }
                    else if (Config.testConfigEnabled && Config.test.playerInvincible)
                    {
                        // Do nothing, cheat mode
                    }
                    else
                    {
                        gameStartStopHandler.PlayerLost("enemy too big");
                    }
                }
            }

            Laser laserHit = other.gameObject.GetComponent<Laser>();
            if (laserHit != null)
            {
                if (!curGame.isRecovering)
                {
                    // Hit laser = trigger loseScreen
                    if (curGame.hasShield)
                    {
                        LoseShield("laser");
                    }
                    else if (Config.testConfigEnabled && Config.test.playerInvincible)
                    {
                        // Do nothing, cheat mode
                    }
                    else
                    {
                        gameStartStopHandler.PlayerLost("laser");
                    }
                }
            }

            // A slow projectile is blocked by the shield only when the config allows it; otherwise
            // its growthFactor is applied with no enemy. The projectile is destroyed in every
            // case, even during recovery.
            SlowProjectile slow = other.gameObject.GetComponent<SlowProjectile>();
            if (slow != null)
            {
                if (!curGame.isRecovering)
                {
                    if (curGame.hasShield && Config.game.shieldBlocksShrinking)
                    {
                        LoseShield("slow projectile");
                    }
                    else if (Config.testConfigEnabled && Config.test.playerInvincible)
                    {
                        // Do nothing, cheat mode
                    }
                    else
                    {
                        Telemetry.LogEvent(TelemetryCategory.Gameplay, "Hit by small projectile");
                        AdjustPlayerSize(null, slow.growthFactor);
                    }
                }
                GameObject.Destroy(other.gameObject);
            }

            Raindrop raindrop = other.gameObject.GetComponent<Raindrop>();
            if (raindrop != null)
            {
                // The hit sound plays even while recovering.
                AudioManager.Instance.PlayOneShot(raindrop.hitPlayerSound, true);
                if (!curGame.isRecovering)
                {
                    if (curGame.hasShield && Config.game.shieldBlocksShrinking)
                    {
                        LoseShield("raindrop");
                    }
                    else if (Config.testConfigEnabled && Config.test.playerInvincible)
                    {
                        // Do nothing, cheat mode
                    }
                    else
                    {
                        Telemetry.LogEvent(TelemetryCategory.Gameplay, "Hit by raindrop");
                        AdjustPlayerSize(null, raindrop.growthFactor);
                    }
                }
                GameObject.Destroy(other.gameObject);
            }

            LaserWarningZone zone = other.gameObject.GetComponent<LaserWarningZone>();
            if(zone != null)
            {
                PlayerBehavior.Instance.SetPlayerAnimationState(PlayerBehavior.mouthStateGrimacing);
            }
        }

        /// <summary>
        /// Growth is ratio × global growth rate × level multiplier, times the enemy's growthFactor
        /// when an enemy is given, times the test multiplier when test config is on. For example,
        /// 0.8 × 0.1 × 1.5 × 2 gives 0.24.
        /// </summary>
        private void AdjustPlayerSize(EnemyBaseBehavior enemy, float sizeDifferenceRatio)
        {
            float increaseBy = sizeDifferenceRatio * Config.game.growthRate * curGame.levelConfig.growthMultiplier;
            if (enemy != null)
            {
                increaseBy *= enemy.growthFactor;
            }
            if (Config.testConfigEnabled)
            {
                increaseBy *= Config.test.bonusGrowthMultiplier;
            }
            curGame.player.AddSizeMultipier(increaseBy);
        }
        
        /// <summary>
        /// Disables the collider first so the object raises no more triggers while it animates,
        /// then scales it from its current size to zero over eatenShrinkTime and destroys it when
        /// the scaling completes.
        /// </summary>
        private static void EatEnemyGhost(GameObject gameObject)
        {
            // Turn off collider so different things can't collide with object
            var enemyCollider = gameObject.GetComponent<Collider2D>();
            if(enemyCollider != null)
            {
                enemyCollider.enabled = false;
            }
            // Expand to cover player (so it looks eaten) and then destroy
            ShrinkManager.Instance.ShrinkObject(
                gameObject, 
                positionEnabled: false, 
                startPos: new Vector2(), 
                targetPos: new Vector2(),
                scaleEnabled: true,
                new Vector2(gameObject.transform.localScale.x, gameObject.transform.localScale.y),
                new Vector2(0, 0),
                Config.game.eatenShrinkTime,
                () => GameObject.Destroy(gameObject));
        }

        /// <summary>
        /// Runs in order: chewing mouth, score and UI, kill counts, supercharge fill, killing and
        /// removing the enemy, player growth and the win check.
        /// </summary>
        private void HandlePlayerWinCollision(EnemyBaseBehavior enemyBehavior, bool allowSupercharge, float heightRatio)
        {
            curGame.player.SetPlayerAnimationState(PlayerBehavior.mouthStateChewing);

            int enemyPoints = enemyBehavior.score;
            curGame.score += enemyPoints;
            UIManager.Instance.SetPoints(curGame.score);
            curGame.totalEnemyCount++;
            // The first kill of a type starts its count at 1, and later kills increment it.
            if (!curGame.specificEnemyCount.ContainsKey(enemyBehavior.enemyType))
            {
                curGame.specificEnemyCount[enemyBehavior.enemyType] = 1;
            }
            else
            {
                curGame.specificEnemyCount[enemyBehavior.enemyType]++;
            }

            // Supercharge enemies add fill only while no boost is active; each adds 1 divided by
            // the level's required count. With 4 required, fill goes 0.25, 0.5, 0.75, 1.
            if(allowSupercharge && enemyBehavior.isSupercharge && !curGame.hasSupercharge)
            {
                float superchargeEnemyFillAmount = 1f / curGame.levelConfig.superchargeGhostsRequiredToFill;
                curGame.superchargeFill = Mathf.Min(1f, curGame.superchargeFill + superchargeEnemyFillAmount);
                UIManager.Instance.SetSupercharge(curGame.superchargeFill);
                // Mathf.Approximately catches sums that land just below 1 through float rounding,
                // such as three additions of one third.
                if(Mathf.Approximately(curGame.superchargeFill, 1f) || curGame.superchargeFill >= 1f)
                {
                    Telemetry.LogEvent(TelemetryCategory.Gameplay, "Earned supercharge");
                    StartSuperchargeBoost();
                }
            }

            enemyBehavior.Kill();

            EatEnemyGhost(enemyBehavior.gameObject);

            AdjustPlayerSize(enemyBehavior, heightRatio);

            // Survive-time levels are not won by eating, so the win check is skipped for them.
            if (curGame.levelConfig.winCondition != WinCondition.SurviveTime)
            {
                gameStartStopHandler.CheckForGameWon();
            }
        }

        private void LoseShield(string reason)
        {
            Telemetry.LogEvent(TelemetryCategory.Gameplay, "Lost shield. Reason: \"{0}\"", reason);
            curGame.hasShield = false;
            PlayerBehavior.Instance.UpdateShield(false);
            curGame.isRecovering = true;
            // Recovery ends once Time.time passes this value, which CheckRemoveRecoveryTime tests
            // on each update.
            curGame.recoveryEndTime = Time.time + Config.game.shieldBreakRecoveryTime;
            curGame.player.IsRecovering(true);
        }

        private void StartSuperchargeBoost()
        {
            curGame.hasSupercharge = true;
            // This start time is compared against the level's superchargeDuration to end the
            // boost.
            curGame.fastSpeedStartTime = Time.time;
            AudioManager.Instance.PlayOneShot(playerEarnedSupercharge, true);
            curGame.player.SetSupercharge(true);
            PlayerBehavior.Instance.UpdateGlowSize();
        }

        private void CheckRemoveSupercharge()
        {
            // The boost ends only once the elapsed time strictly exceeds the duration.
            if (curGame != null && curGame.hasSupercharge && Time.time - curGame.fastSpeedStartTime > curGame.levelConfig.superchargeDuration)
            {
                curGame.hasSupercharge = false;
                curGame.fastSpeedStartTime = 0;
                curGame.player.SetSupercharge(false);
                PlayerBehavior.Instance.UpdateGlowSize();
                // Resetting the fill makes the meter start empty for the next boost.
                curGame.superchargeFill = 0f;
                UIManager.Instance.SetSupercharge(curGame.superchargeFill);
            }
        }

        private void CheckRemoveRecoveryTime()
        {
            if (curGame != null && curGame.isRecovering && Time.time > curGame.recoveryEndTime)
            {
                curGame.isRecovering = false;
                curGame.recoveryEndTime = 0f;
                curGame.player.IsRecovering(false);
                // Trigger enter does not fire again for objects the player is already inside, so
                // this flag makes the next trigger-stay replay them once recovery is over.
                curGame.checkIfInsideTriggers = true;
            }
        }

    }
}
