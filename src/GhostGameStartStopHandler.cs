/*
 * Runs one play session from start to end. StartGame builds a fresh CurrentGameValues and spawns
 * the player, then PrepareSystemsForLevelConfig turns on the spawners, weather, darkness and boss
 * that the chosen level needs. CheckForGameWon tests the level's win condition and sends a win to
 * campaign or endless handling, while PlayerLost ends the session with a death animation. All
 * state lives in gameManager.curGame and in GlobalStateManager flags. The survive-time poll and
 * the delayed spawner start each keep the gameId they began with, and they stop acting once that
 * game is quit or replaced. An endless win plays the flower coroutine and then re-runs
 * PrepareSystemsForLevelConfig on the same curGame with the next level.
 */
namespace NordeNex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using UnityEngine;
    using Random = UnityEngine.Random;
    
    public class GhostGameStartStopHandler
    {
        /// <summary>
        /// Holds curGame and runs every coroutine started here, because this class is not a
        /// MonoBehaviour and cannot run coroutines itself.
        /// </summary>
        GhostGameManager gameManager;
        /// <summary>
        /// Its tiers are read by index. StartGame fills each tier's shuffled levelOptionsCopy, and
        /// ChooseNextEndlessModeLevel draws from that copy.
        /// </summary>
        EndlessModeConfigSO endlessModeConfig;

        GameObject playerPrefab;
        /// <summary>
        /// Matched by id against a level's playerSpawnPos; when nothing matches, the player spawns
        /// at the origin.
        /// </summary>
        SpawnPositions[] playerSpawnPositions;
        Transform bossSpawnPosition;
        GameObject darknessImage;
        float darknessImageFadeDuration;
        AudioClipSettings winClip;
        private GameObject flowerPetalEmitter;
        /// <summary>
        /// Stored as a Transform; the player is parented under it while the flower growing sound
        /// plays.
        /// </summary>
        Transform shakeObjectParent;
        
        /// How often to check for the "Survive Time" win condition
        private float checkForSurviveTimeWinFrequency = .2f;
        
        /// How fast enemy ghosts should go after player wins. Should be much larger than normal max speed in order
        /// to differentiate the obnoxious dance on stage music 
        float enemyFastSpeedAfterWin = 10;

        /// <summary>
        /// Only stores references. shakeObjectParent arrives as a GameObject, and its transform is
        /// read here.
        /// </summary>
        public GhostGameStartStopHandler(GhostGameManager gameManager,
            EndlessModeConfigSO endlessModeConfig,
            GameObject playerPrefab,
            SpawnPositions[] playerSpawnPositions,
            Transform bossSpawnPosition,
            GameObject darknessImage,
            float darknessImageFadeDuration,
            AudioClipSettings winClip,
            GameObject flowerPetalEmitter,
            GameObject shakeObjectParent)
        {
            this.gameManager = gameManager;

            this.endlessModeConfig = endlessModeConfig;

            this.playerPrefab = playerPrefab;
            this.playerSpawnPositions = playerSpawnPositions;
            this.bossSpawnPosition = bossSpawnPosition;
            this.darknessImage = darknessImage;
            this.darknessImageFadeDuration = darknessImageFadeDuration;
            this.winClip = winClip;
            this.flowerPetalEmitter = flowerPetalEmitter;
            this.shakeObjectParent = shakeObjectParent.transform;
        }

        /// <summary>
        /// Forwards to gameManager.curGame, so this class and gameManager always see the same
        /// current game, and assigning here replaces it there too.
        /// </summary>
        public CurrentGameValues curGame
        {
            get => gameManager.curGame;
            set => gameManager.curGame = value;
        }

        /// <summary>
        /// Order matters here: curGame must exist before its levelConfig is set, levelConfig must
        /// be set before SpawnNewPlayer reads playerSpawnPos, and the player must exist before
        /// PrepareSystemsForLevelConfig sets its darkness mask.
        /// </summary>
        public void StartGame(LevelConfigSO levelConfig, string levelStorageId, bool isEndlessMode)
        {
            Telemetry.LogSeparator(TelemetryCategory.Gameplay, "NEW GAME");
            if (isEndlessMode)
            {
                // Copying and then shuffling gives each new endless game a fresh random order,
                // while the tier's own levelOptions array keeps its order.
                foreach (EndlessModeTier xTier in endlessModeConfig.tiers)
                {
                    xTier.levelOptionsCopy = new LevelConfigSO[xTier.levelOptions.Length];
                    xTier.levelOptions.CopyTo(xTier.levelOptionsCopy, 0);
                    xTier.levelOptionsCopy.Shuffle();
                }

                // The first endless round uses the first entry of tier 0's levelOptions, whatever
                // levelConfig was passed in.
                levelConfig = endlessModeConfig.tiers[0].levelOptions[0];
            }

            // Replaces the previous game's values; the test override below writes into this
            // object, so it must come after this line.
            curGame = new CurrentGameValues();

            // Set endless mode level to start on if it is configured in test
            if (isEndlessMode && Config.testConfigEnabled)
            {
                var testConfigValue = Config.test.endlessModeStartLevel;
                if (testConfigValue > 0)
                {
                    // Setting endlessModeTierIndex as well makes ChooseNextEndlessModeLevel count
                    // rounds against this tier's numRounds. For example, a value of 2 starts on
                    // tier 2's first level option.
                    levelConfig = endlessModeConfig.tiers[testConfigValue].levelOptions[0];
                    curGame.endlessModeTierIndex = testConfigValue;
                    Debug.Log("Test setting: Starting endless mode on level {0}: \"{1}\"", testConfigValue, levelConfig.name);
                }
            }

            Telemetry.LogEvent(TelemetryCategory.Gameplay, 
                "Starting a game: LevelConfig: \"{0}\", LevelStorageId: \"{1}\"", 
                levelConfig.name, levelStorageId);
            curGame.levelConfig = levelConfig;
            curGame.levelStorageId = levelStorageId;

            curGame.score = 0;
            // Win and loss telemetry report this stopwatch's elapsed time, and PlayerLost stops
            // it.
            curGame.playTimeStopwatch = Stopwatch.StartNew();
            // Update UI
            UIManager.Instance.SetPoints(curGame.score);

            // Spawn player
            curGame.player = SpawnNewPlayer();

            PrepareSystemsForLevelConfig(levelConfig);
        }

        /// Performs actions needed to sustart gameplay with a given level's configuration, including resetting the
        /// player size, changing background, making enemies stop attacking, etc.
        /// This is different than the original "SetupGame" because it does not spawn a new player game object
        private void PrepareSystemsForLevelConfig(LevelConfigSO levelConfig)
        {
            // Update UI and level objectives
            Telemetry.LogEvent(TelemetryCategory.Gameplay, 
                "Loading level config: \"{0}\"", levelConfig.name);
            UIManager.Instance.SetupGame(levelConfig);
            UIManager.Instance.SetSupercharge(curGame.superchargeFill);
            UIManager.Instance.SetHowToWin(levelConfig);
            UIManager.Instance.SetProgressTowardWinning(curGame);

            // Shield powerups left from the previous round are removed before the spawners
            // restart, so none carry into the next endless round.
            ClearShieldPowerups();

            // Shield Ghosts
            ShieldGhostSpawner.Instance.TurnOff();
            // Each spawner is switched off first and turned back on only if this level enables it.
            // A spawner left running by an earlier round therefore stops on levels that disable
            // it.
            if (levelConfig.shieldGhostEnabled)
            {
                ShieldGhostSpawner.Instance.TurnOn();
            }

            // Laser ghosts
            LaserSpawner.Instance.TurnOff();
            if (levelConfig.laserGhostEnabled)
            {
                LaserSpawner.Instance.TurnOn();
            }

            // Weather
            WeatherManager.Instance.TurnOff();
            // Weather is restarted on every level, whatever the config says.
            WeatherManager.Instance.TurnOn();

            // Background darkness
            if (levelConfig.darknessEnabled)
            {
                SetDarknessBackground(true);
                curGame.player.EnableDarknessMask(true);
            }
            else
            {
                SetDarknessBackground(false);
                curGame.player.EnableDarknessMask(false);
            }

            // Boss
            if (levelConfig.bossPrefabToSpawn != null)
            {
                SpawnBoss();

                // Reposition player based on spawn pos
                foreach (SpawnPositions xSpawnablePos in playerSpawnPositions)
                {
                    // The loop has no break, so with duplicate ids the last matching position
                    // wins. The player is moved here only on levels that spawn a boss.
                    if (levelConfig.playerSpawnPos == xSpawnablePos.id)
                    {
                        curGame.player.gameObject.transform.position = xSpawnablePos.position.position;
                    }
                }
            }
            // boss end

            // Kick off a coroutine to check for win condition because not all win conditions are based on events
            if (levelConfig.winCondition == WinCondition.SurviveTime)
            {
                // The time to survive counts from this level's start, also for a later endless round.
                curGame.playTimeStopwatch.Restart();
                // Passing the current gameId lets the poll stop once curGame holds a different
                // game.
                IEnumerator xCoroutine = CheckForSurviveTimeWin(curGame.gameId);
                gameManager.StartCoroutine(xCoroutine);
            }

            // Finally, start the ghost spawner
            gameManager.StartCoroutine(StartSpawnerWithDelay(levelConfig.timeBeforeEnemiesSpawn, curGame.gameId));
        }

        private void SetDarknessBackground(bool isActive)
        {
            // Fades the darkness overlay in, or out in the else branch, over
            // darknessImageFadeDuration seconds.
            if (isActive == true)
            {
                darknessImage.GetSafeComponent<SpriteFader>().FadeIn(darknessImageFadeDuration);
            }
            else
            {
                darknessImage.GetSafeComponent<SpriteFader>().FadeOut(darknessImageFadeDuration);
            }
        }

        /// <summary>
        /// Shared teardown for losing and for both kinds of win. It halts the shield, enemy and
        /// laser spawners and the weather, but leaves ghosts and the player in the scene; CloseGame
        /// removes those.
        /// </summary>
        public void StopGame()
        {
            ShieldGhostSpawner.Instance.TurnOff();
            EnemySpawnerBehavior.Instance.EnableSpawner(false);
            LaserSpawner.Instance.TurnOff();
            WeatherManager.Instance.TurnOff();

            curGame.fastSpeedStartTime = 0;

            // Supercharge is reset only when it is active, clearing the flag, the player's effect
            // and the UI meter together.
            if (curGame.hasSupercharge)
            {
                curGame.hasSupercharge = false;
                curGame.player.SetSupercharge(false);
                curGame.superchargeFill = 0;
                UIManager.Instance.SetSupercharge(curGame.superchargeFill);
            }
        }

        /// <summary>
        /// Polls every checkForSurviveTimeWinFrequency seconds and ends on a win, or once its game
        /// is quit or replaced.
        /// </summary>
        IEnumerator CheckForSurviveTimeWin(Guid gameId)
        {
            // At a 0.2 s interval the condition is checked about five times a second, so a win
            // registers up to 0.2 s after timeToSurvive is reached.
            while (curGame != null && curGame.gameId == gameId && !curGame.isQuit)
            {
                bool playerWon = CheckForGameWon();
                // Stopping after a win keeps later polls from calling CheckForGameWon, and with it
                // the win actions, again.
                if (playerWon) break;

                yield return new WaitForSeconds(checkForSurviveTimeWinFrequency);
            }
        }

        /// <summary>
        /// Destroy is deferred by Unity to the end of the frame, so the old player objects still
        /// exist until then.
        /// </summary>
        private PlayerBehavior SpawnNewPlayer()
        {
            // First destroy any existing player objects
            PlayerBehavior[] oldPlayerObjects = UnityEngine.Object.FindObjectsOfType<PlayerBehavior>();
            foreach (PlayerBehavior player in oldPlayerObjects)
            {
                UnityEngine.Object.Destroy(player.gameObject);
            }

            // The position comes from the last spawn entry whose id matches the level, or stays
            // Vector3.zero when none does.
            Vector3 spawnPosition = Vector3.zero;
            foreach (SpawnPositions item in playerSpawnPositions)
            {
                if (curGame.levelConfig.playerSpawnPos == item.id)
                {
                    spawnPosition = item.position.position;
                }
            }

            GameObject spawnedObj = UnityEngine.Object.Instantiate(playerPrefab, spawnPosition, Quaternion.identity);
            var playerBehavior = spawnedObj.GetComponent<PlayerBehavior>();

            // If the prefab lacks a PlayerBehavior, an error is logged and null is returned.
            if (playerBehavior == null)
            {
                Debug.LogError("Spawned player object requires a PlayerBehavior component");
            }
            else if (curGame.levelConfig.endlessModeEnabled)
            {
                playerBehavior.PlayerIsInEndlessMode();
            }

            return playerBehavior;
        }

        private void SpawnBoss()
        {
            // Spawns the level's boss prefab at bossSpawnPosition with no rotation; the new
            // instance is not stored.
            UnityEngine.Object.Instantiate(curGame.levelConfig.bossPrefabToSpawn, bossSpawnPosition.position, Quaternion.identity);
        }

        private IEnumerator StartSpawnerWithDelay(float delay, Guid gameId)
        {
            // For example, with timeBeforeEnemiesSpawn at 3, quitting at 1 s leaves the spawner
            // off when the wait ends.
            yield return new WaitForSeconds(delay);
            // Don't start the spawner if this is result after the player has quit the game already
            if (curGame != null && curGame.gameId == gameId && !curGame.isQuit)
            {
                EnemySpawnerBehavior.Instance.EnableSpawner(true);
            }
        }

        /// <summary>
        /// Tests only the active level's winCondition and refreshes the progress UI on every call.
        /// On a win it runs the endless or campaign actions before returning true.
        /// </summary>
        public bool CheckForGameWon()
        {
            bool playerWon = false;

            if (curGame.levelConfig.winCondition == WinCondition.Points)
            {
                
                // Score wins also need the game to be active, which stops a second score win
                // during the win animation; survive-time wins check the same.
                if (curGame.score >= curGame.levelConfig.numPointsToWin && GlobalStateManager.Instance.CanPlayerWin())
                {
                    playerWon = true;
                }
            }
            else if (curGame.levelConfig.winCondition == WinCondition.SurviveTime)
            {
                // For example, with timeToSurvive at 60 the level is won once the stopwatch,
                // restarted at level start, reads 60 s or more.
                if (curGame.playTimeStopwatch.Elapsed.TotalSeconds >= curGame.levelConfig.timeToSurvive && GlobalStateManager.Instance.CanPlayerWin())
                {
                    playerWon = true;
                }
            }
            else if (curGame.levelConfig.winCondition == WinCondition.EnemyTypeCount)
            {
                // With eatAnyGhostToWin, every eaten ghost counts toward totalEnemyCount;
                // otherwise only the tally for requiredEnemyType counts.
                if (curGame.levelConfig.eatAnyGhostToWin)
                {
                    if (curGame.totalEnemyCount >= curGame.levelConfig.numEnemiesToEat)
                    {
                        playerWon = true;
                    }
                }
                else
                {
                    // ContainsKey comes first because indexing a key that isn't present would
                    // throw KeyNotFoundException, so a type never tallied simply does not win.
                    if (curGame.specificEnemyCount.ContainsKey(curGame.levelConfig.requiredEnemyType) 
                        && curGame.specificEnemyCount[curGame.levelConfig.requiredEnemyType] >= curGame
                            .levelConfig.numEnemiesToEat)
                    {
                        playerWon = true;
                    }
                }
            }
            else if (curGame.levelConfig.winCondition == WinCondition.ReachSize)
            {
                // For example, a ratio of 0.8 against sizeToReach 0.75 wins.
                float fullSizeRatio = gameManager.GetPlayerFullSizeRatio();
                if (fullSizeRatio >= curGame.levelConfig.sizeToReach)
                {
                    playerWon = true;
                }
            }

            UIManager.Instance.SetProgressTowardWinning(curGame);
            
            if (playerWon)
            {
                if (curGame.levelConfig.endlessModeEnabled)
                {
                    WinEndlessLevelActions();
                }
                else
                {
                    WinCampaignLevelActions();
                }
            }

            return playerWon;
        }

        /// <summary>
        /// This method assumes it is called after the tier number has been incremented on winning the previous level
        /// in endless mode
        /// </summary>
        /// <returns>The config for the next level in endless mode</returns>
        LevelConfigSO ChooseNextEndlessModeLevel()
        {
            // The round just won is counted before deciding anything. For example, with numRounds
            // at 3, the third win moves to the next tier and resets the count to 0.
            curGame.endlessModeTierCompletions++;
            // Advance to the next tier and set the count to 0
            if (curGame.endlessModeTierCompletions >= endlessModeConfig.tiers[curGame.endlessModeTierIndex].numRounds 
                && curGame.endlessModeTierIndex < endlessModeConfig.tiers.Length - 1)
            {
                // The last tier never advances, so its completion count keeps growing.
                curGame.endlessModeTierIndex++;
                curGame.endlessModeTierCompletions = 0;
            }

            // Pick the next level from the level options for the new tier using modulo to cycle randomly through them
            int randomLevelIndex = curGame.endlessModeTierCompletions 
                         % endlessModeConfig.tiers[curGame.endlessModeTierIndex]
                             .levelOptionsCopy.Length;
            // Modulo cycles through the shuffled copy. With 4 options and 5 completions the index
            // is 1, and right after a tier advance it is 0.
            LevelConfigSO levelToPlay = 
                endlessModeConfig.tiers[curGame.endlessModeTierIndex].levelOptionsCopy[randomLevelIndex];

            return levelToPlay;
        }

        void SpeedUpEnemyGhosts()
        {
            EnemyBaseBehavior[] xEnemies = UnityEngine.Object.FindObjectsOfType<EnemyBaseBehavior>();
            foreach (EnemyBaseBehavior xEnemy in xEnemies)
            {
                // Overwrites xSpeed on every EnemyBaseBehavior present in the scene at this
                // moment.
                xEnemy.xSpeed = enemyFastSpeedAfterWin;
            }
        }

        /// <summary>
        /// Logs before stopping the stopwatch, so the reported playtime is the final one. It then
        /// tears down through StopGame and shows game over.
        /// </summary>
        public void PlayerLost(string reason)
        {
            Telemetry.LogEvent(TelemetryCategory.Gameplay, 
                "Player lost. Reason: \"{0}\", Playtime: {1}, Score: {2}, Ghosts eaten: {3}", 
                reason, curGame.playTimeStopwatch.Elapsed.ToSimpleString(), curGame.score, curGame.totalEnemyCount);
            curGame.playTimeStopwatch.Stop();
            StopGame();

            // Safe because can't lose two games at once
            void xOnAnimComplete()
            {
                // Runs when the game-over animation finishes, setting isGameOver so that
                // CanProceedFromGameOver allows moving on.
                GlobalStateManager.Instance.isShowingDeathAnim = false;
                GlobalStateManager.Instance.isGameOver = true;
            }

            // isGameActive is cleared before the kill, so CanPlayerWin and CanPlayerMove already
            // refuse during the death animation.
            GlobalStateManager.Instance.isGameActive = false;
            GlobalStateManager.Instance.isShowingDeathAnim = true;
            curGame.player.KillPlayer();
            UIManager.Instance.ShowGameOver(xOnAnimComplete);
        }

        /// <summary>
        /// Hides the game UI and removes the player, shield powerups and enemies; it leaves curGame
        /// and the GlobalStateManager flags unchanged.
        /// </summary>
        public void CloseGame()
        {
            UIManager.Instance.HideGameUI();

            Util.DeleteObjectsOfType<PlayerBehavior>();

            // Delete all power ups
            ClearShieldPowerups();

            // Delete any remaining ghosts on screen
            Util.DeleteObjectsOfType<EnemyBaseBehavior>();
        }

        private void ClearShieldPowerups()
        {
            Util.DeleteObjectsOfType<ShieldPowerup>();
        }

        private void WinCampaignLevelActions()
        {
            Telemetry.LogEvent(TelemetryCategory.Gameplay, 
                "Win campaign mode level. Playtime: {0}", curGame.playTimeStopwatch.Elapsed.ToSimpleString());
            // isGameActive is cleared first, so CanPlayerWin refuses any score or survive-time win
            // while the win animation plays.
            GlobalStateManager.Instance.isGameActive = false;
            GlobalStateManager.Instance.isShowingWinningAnimation = true;

            void xOnAnimComplete()
            {
                GlobalStateManager.Instance.isShowingWinningAnimation = false;
                // Runs when the win animation finishes; isGameWon is what CanProceedFromGameWon
                // reports.
                GlobalStateManager.Instance.isGameWon = true;
            }

            StopGame();
            AudioManager.Instance.PlayOneShot(winClip, true);
            UIManager.Instance.ShowWin(xOnAnimComplete);
            SpeedUpEnemyGhosts();

            // Count completed level unless it is an endless mode level
            if (curGame.levelConfig.endlessModeEnabled == false)
            {
                // Flower growth rises by one only the first time a levelStorageId is completed.
                // Replaying a level marks it complete again but adds nothing.
                if (!StorageManager.IsLevelComplete(curGame.levelStorageId))
                {
                    StorageManager.SetCurrentFlowerGrowth(StorageManager.GetCurrentFlowerGrowth() + 1);
                    AntlerGrowthBehavior.RefreshAll();
                }
                StorageManager.SetLevelComplete(curGame.levelStorageId);
            }
        }

        void WinEndlessLevelActions()
        {
            Telemetry.LogEvent(TelemetryCategory.Gameplay, 
                "Win endless mode round. Score: {0}, Playtime: {1}", 
                curGame.score, curGame.playTimeStopwatch.Elapsed.ToSimpleString());
            // isGameActive stays true here; this flag alone makes CanPlayerMove and CanPauseGame
            // refuse until xStartNextLevel clears it.
            GlobalStateManager.Instance.isInEndlessResetTransition = true;
            // Prevents the player from interacting with ghosts or powerups while the winning animation is playing
            curGame.player.UpdateCollider(false);
            SpeedUpEnemyGhosts();
            StopGame();
            // Add a flower petal, then reset the game with new level details

            void xStartNextLevel()
            {
                // Runs at the end of the flower coroutine. It restores the collider, picks the
                // next level and re-prepares systems on the same curGame, so score and tier
                // counters carry over.
                curGame.player.UpdateCollider(true);
                curGame.levelConfig = ChooseNextEndlessModeLevel();
                PrepareSystemsForLevelConfig(curGame.levelConfig);
                GlobalStateManager.Instance.isInEndlessResetTransition = false;
            }
            
            gameManager.StartCoroutine(AddEndlessModeFlowerCoroutine(xStartNextLevel));
        }

        IEnumerator AddEndlessModeFlowerCoroutine(Action startNextLevelCallback)
        {
            // Raised on every call, including the one from TestUpdate, which starts no next level.
            curGame.endlessModeAntlerLevel++;
            float xTotalResetTime = 3;
            float xResumeGameTime = 2;
            float xHappyAnimPauseTime = 1;
            float xGrimaceAnimPauseTime = .5f;
            float individualPieceShrinkTime = .1f;
            AudioClipSettings growingSound = PlayerBehavior.Instance.flowerGrowingSound;
            AudioClipSettings flowerPopSound = PlayerBehavior.Instance.flowerAppearedSound;

            AudioManager.Instance.PlayOneShot(winClip, true);
            // The whole win clip plays before any animation starts.
            yield return new WaitForSeconds(winClip.audioClip.length);
            PlayerBehavior.Instance.SetPlayerAnimationState(PlayerBehavior.mouthStateHappyClosedMouth);

            bool playerWillHaveAnotherLvl = PlayerBehavior.Instance.HasAnotherEndlessAntlerLevel();

            // Shrink piece only if player will get more pieces after reset
            if (playerWillHaveAnotherLvl)
            {
                curGame.player.ResetSize(xTotalResetTime, xResumeGameTime);
                // Waits xResumeGameTime plus the grimace pause, 2 + 0.5 = 2.5 s, before the player
                // grimaces.
                yield return new WaitForSeconds(xResumeGameTime + xGrimaceAnimPauseTime);
                PlayerBehavior.Instance.SetPlayerAnimationState(PlayerBehavior.mouthStateGrimacing);
                PlayerBehavior.Instance.SetEyes(false);
                AudioManager.Instance.PlayOneShot(growingSound, true);
                Transform xOldParent = PlayerBehavior.Instance.transform.parent;
                // The player stays under shakeObjectParent only for the growing sound's length,
                // and then its previous parent is restored.
                PlayerBehavior.Instance.transform.parent = shakeObjectParent;

                yield return new WaitForSeconds(growingSound.audioClip.length);
                PlayerBehavior.Instance.transform.parent = xOldParent;
                PlayerBehavior.Instance.SetPlayerAnimationState(PlayerBehavior.mouthStateHappy);
                PlayerBehavior.Instance.SetEyes(true);
                AudioManager.Instance.PlayOneShot(flowerPopSound, true);
                // Each new piece returned here gets ShrinkObject with Vector2.zero and its current
                // localScale as the size range, over individualPieceShrinkTime (0.1 s).
                IList<Transform> newPieces = curGame.player.FinishedEndlessModeRound();
                foreach (Transform newPiece in newPieces)
                {
                    // Animate an individual piece growing to full size
                    ShrinkManager.Instance.ShrinkObject(newPiece.gameObject, 
                        false, 
                        Vector2.zero,
                        Vector2.zero, 
                        true, 
                        Vector2.zero, new Vector2(newPiece.localScale.x, newPiece.localScale.y), individualPieceShrinkTime);
                    // Pop a flower particle if it is a flower
                    Flower flower = newPiece.GetComponent<Flower>();
                    if (flower != null)
                    {
                        // The petal burst waits the same 0.1 s, so it appears as the piece
                        // finishes growing, and it points along the flower's emitter direction.
                        Util.ExecuteCallbackAfterDelay(gameManager, () =>
                        {
                            GameObject xFlowerParticle = UnityEngine.Object.Instantiate(flowerPetalEmitter,
                                newPiece.transform.position,
                                Quaternion.identity);
                            xFlowerParticle.GetSafeComponent<FlowerPetalEmitter>().executeOnce = true;
                            xFlowerParticle.transform.up = flower.GetEmitterDir();
                        }, individualPieceShrinkTime);
                    }
                }

                yield return new WaitForSeconds(flowerPopSound.audioClip.length);
            }

            // Reset size no matter what. If player will not get more endless mode pieces this will set the size to 1
            curGame.player.ResetSize(1, xHappyAnimPauseTime);
            // Waits 1 + 0.5 = 1.5 s after the final ResetSize before handing over to the next
            // level.
            yield return new WaitForSeconds(xHappyAnimPauseTime + xGrimaceAnimPauseTime);

            // The callback is null when this coroutine starts from TestUpdate.
            if (startNextLevelCallback != null)
            {
                startNextLevelCallback();
            }
        }

        public void TestUpdate()
        {
            // GetKeyDown is true only on the frame the key goes down, so this must be called every
            // frame to catch F.
            if (Input.GetKeyDown(KeyCode.F))
            {
                gameManager.StartCoroutine(AddEndlessModeFlowerCoroutine(null));
            }
        }
    }
}
