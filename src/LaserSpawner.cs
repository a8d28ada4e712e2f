/*
 * Runs the laser-ghost hazard. While turned on, a coroutine waits a random interval from the level
 * config and then runs one laser event to completion. An event picks one or two configured laser
 * options (or all of them), spawns a pair of endpoint ghosts that slide in, plays a warning sound
 * after a silent gap, spawns a beam between a surviving pair, and after the danger time sends the
 * endpoints back and destroys the objects. curInfo holds the options of the running event and also
 * marks that an event is running; TurnOff clears it, and the event coroutine checks it after each
 * wait to quit early. EndpointEaten reads the same options to update endpoint faces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

namespace NordeNex {

    public class LaserSpawner : MonoBehaviour {
        /// <summary>
        /// Set in Awake to the most recently awakened spawner.
        /// </summary>
        public static LaserSpawner Instance;

        public GameObject laserGhostPrefab;

        public GameObject laserPrefab;

        public AudioSource warningSoundAudioSource;
        public AudioClipSettings shortWarningSound;
        public AudioClipSettings longWarningSound;

        public Camera mainGameCamera;

        /// <summary>
        /// World distance each endpoint's start position lies beyond its end position along the
        /// laser line; MoveTo slides it in by this much and RemoveLaser slides it back out.
        /// </summary>
        public float endpointMoveInDistance = 2f;

        /// <summary>
        /// Viewport offsets applied only to screen points lying exactly on an edge (0 or 1),
        /// pulling them inward; with the default, x = 1 becomes 0.99.
        /// </summary>
        public float horizPadding = 0.01f;
        public float vertPadding = 0.01f;
        /// <summary>
        /// If the idle time left after the short warning clip is longer than this many seconds, the
        /// long clip is used instead.
        /// </summary>
        public float maxSilenceBeforeSwitchingToLongWarningSound = 0.2f;        
         /// <summary>
         /// Divisor from world distance to beam Y scale: endpoints 6.4 units apart with 1.28 give a
         /// Y scale of 5.
         /// </summary>
         public float laserBeamScaleFactor = 1.28f;

        public bool enableLogging = false;
        /// <summary>
        /// Padding edits the stored screen points on these entries, so an edge point is padded
        /// once; on later events it no longer equals 0 or 1 and is left alone. Events also write
        /// positions, rotations, endpoints and beams onto the chosen entries.
        /// </summary>
        public LaserOptionConfig[] options;
        /// <summary>
        /// The RunningCoroutine started by TurnOn, kept so TurnOff can stop it.
        /// </summary>
        private IEnumerator curEnumerator;
        
        /// <summary>
        /// Null when no event is running. TriggerLaserEvent refuses to start while it is set, and
        /// exits after any wait that finds it cleared.
        /// </summary>
        private LaserOptionConfig[] curInfo;

        /// <summary>
        /// Null when there is no game manager or no current game; the members below read fields
        /// from it directly, so they need an active game.
        /// </summary>
        private LevelConfigSO levelConfig {
            get {
                // Some debug scripts and unit tests may not go though the gameplay route
                if (GhostGameManager.Instance == null || GhostGameManager.Instance.curGame == null) {
                    return null;
                }
                return GhostGameManager.Instance.curGame.levelConfig;
            }
        }

        private void Awake() {
            Instance = this;
        }

        private void Start() {
            // Pauses and resumes the warning sound together with the game.
            GhostGameManager.Instance.SubscribeToPauseEvent(GamePauseEventCallback);
        }

        public void TurnOn() {
            NordeNex.Debug.Log(enableLogging, "LaserSpawner: TurnOn");
            // Clears any leftover event so the new loop's first TriggerLaserEvent is not refused.
            curInfo = null;
            curEnumerator = RunningCoroutine();
            StartCoroutine(curEnumerator);
        }

        /// <summary>
        /// In dark weather the beam's sprites show only inside sprite masks; otherwise they ignore
        /// masks.
        /// </summary>
        void UpdateDarknessMaskSettings(GameObject go) {
            bool isDarkWeatherActive = levelConfig.darknessEnabled;

            SpriteMaskInteraction darkWeatherMaskSettings = isDarkWeatherActive ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
            SpriteRenderer[] spriteRenderers = go.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer renderer in spriteRenderers) {
                renderer.maskInteraction = darkWeatherMaskSettings;
            }
        }

        public void TurnOff() {
            NordeNex.Debug.Log(enableLogging, "LaserSpawner: TurnOff");
            if (curEnumerator != null) {
                StopCoroutine(curEnumerator);
                curEnumerator = null;
            }
            warningSoundAudioSource.Stop();
            // Destroys every endpoint and beam in the scene, not only those of the current event,
            // and clearing curInfo makes a still-running event coroutine stop at its next check.
            Util.DeleteObjectsOfType<LaserEndpoint>();
            Util.DeleteObjectsOfType<Laser>();
            curInfo = null;
        }

        /// <summary>
        /// Counts surviving endpoints across all current lasers; a pair with one survivor shows
        /// that survivor as sad. The instanceId argument is not read. With no lasers left (the
        /// spawner turned off) there is nothing to update.
        /// </summary>
        public void EndpointEaten(int instanceId) {
            if (curInfo == null) {
                return;
            }
            int numLasersStillActive = 0;
            
            // Update the enemy faces if they've been eaten
            foreach (LaserOptionConfig curOption in curInfo) {
                // An endpoint counts as active only if it still exists and its EnemyBaseBehavior
                // is not marked killed.
                bool end1Active = curOption.endGhost1 != null && !curOption.endGhost1.gameObject.GetSafeComponent<EnemyBaseBehavior>().isKilled;
                bool end2Active = curOption.endGhost2 != null && !curOption.endGhost2.gameObject.GetSafeComponent<EnemyBaseBehavior>().isKilled;
                
                if (end1Active) {
                    numLasersStillActive++;
                }
                if (end2Active) {
                    numLasersStillActive++;
                }

                if (end1Active && !end2Active) {
                    curOption.endGhost1.SetSad();
                } else if (!end1Active) {
                    if (end2Active) {
                        curOption.endGhost2.SetSad();
                    }
                }
            }
            
            // If all enemies are gone, stop the warning sound early
            if (numLasersStillActive == 0) {
                NordeNex.Debug.Log(enableLogging, "All laser endpoints eaten. Stopping warning sound early.");
                StopWarningSound();
            }
        }

        private void GamePauseEventCallback(bool isPaused) {
            if (isPaused) {
                warningSoundAudioSource.Pause();
            } else {
                warningSoundAudioSource.UnPause();
            }
        }

        /// <summary>
        /// Loops until stopped: waits a random time between laserGhostSpawnFrequency x and y
        /// seconds, then waits for one full event before drawing the next delay. With the test
        /// config's ghost switch on, the wait still happens but the event is skipped.
        /// </summary>
        private IEnumerator RunningCoroutine() {
            while (true) {
                float timeTillLaser = Random.Range(levelConfig.laserGhostSpawnFrequency.x, levelConfig.laserGhostSpawnFrequency.y);

                yield return new WaitForSeconds(timeTillLaser);
                if (Config.testConfigEnabled && Config.test.disableGhosts) {
                    continue;
                }
                
                yield return TriggerLaserEvent(allLasers: false);
            }
        }

        /// <summary>
        /// allLasers uses every option; otherwise one laser, or two with probability
        /// laserGhostTriggerMultipleFrequency (0.2 gives a 20% chance).
        /// </summary>
        public IEnumerator TriggerLaserEvent(bool allLasers) {
            if (curInfo != null) {
                // laser from last call hasn't finished yet
                NordeNex.Debug.LogError("LaserSpawner: Not spawning lasers because another laser is still active. curInfo != null");
                yield break;
            }

            int numLasers = 1;
            if (Random.Range(0f, 1f) < levelConfig.laserGhostTriggerMultipleFrequency) {
                // Spawn 2 lasers at the same time instead of 1
                numLasers = 2;
            }
            if (allLasers) {
                numLasers = options.Length;
            }

            curInfo = options.RandomlySelect(numLasers);

            // Spawn 'warning' before laser so the player has time to jump
            SpawnLaserWarning(curInfo);

            // Example: 2.6 s idle and a 1.0 s short clip leave 1.6 s of silence, which is more
            // than the 0.2 s limit, so the long clip is used.
            if ((levelConfig.laserGhostIdleTime - shortWarningSound.audioClip.length) > maxSilenceBeforeSwitchingToLongWarningSound) {
                warningSoundAudioSource.clip = longWarningSound.audioClip;
                warningSoundAudioSource.volume = longWarningSound.volumeScale;
            } else {
                warningSoundAudioSource.clip = shortWarningSound.audioClip;
                warningSoundAudioSource.volume = shortWarningSound.volumeScale;
            }
            // Silence is timed so the chosen clip ends as the idle time runs out: 2.6 s idle with
            // a 2.0 s clip waits 0.6 s and then plays 2.0 s. A clip longer than the idle time
            // gives no wait, and the play time is then cut to the idle time.
            float silentWaitTime = levelConfig.laserGhostIdleTime - warningSoundAudioSource.clip.length;
            if (silentWaitTime < 0f) silentWaitTime = 0f;
            yield return new WaitForSeconds(silentWaitTime);
            // TurnOff during the wait clears curInfo, so the event stops here without spawning
            // anything further.
            if (curInfo == null) {
                yield break;
            }

            // Play the sound at least once, otherwise it is too confusing for the player
            float warningSoundDuration = Mathf.Min(levelConfig.laserGhostIdleTime, warningSoundAudioSource.clip.length);
            PlayWarningSound(warningSoundDuration);

            // Wait until the sound finishes
            yield return new WaitForSeconds(warningSoundDuration);
            if (curInfo == null) {
                yield break;            
            }

            // In case the warning sound overlapped with the laser starting up, stop it now
            StopWarningSound();

            // Spawn actual laser
            SpawnLaser(curInfo);
            
            // Wait
            yield return new WaitForSeconds(levelConfig.laserGhostDangerDuration);
            if (curInfo == null) {
                yield break;            
            }

            // Remove the laser
            RemoveLaser(curInfo);

            // Clearing here lets the next event start, even while RemoveLaser's delayed destroy of
            // the endpoints is still pending.
            curInfo = null;
        }

        private void PlayWarningSound(float warningSoundDuration) {
            warningSoundAudioSource.Play();
        }

        private void StopWarningSound() {
            warningSoundAudioSource.Stop();
        }

        /// <summary>
        /// Each endpoint starts at its outer start position and moves to its end position; both
        /// stay harmless until SpawnLaser makes them dangerous.
        /// </summary>
        private void SpawnLaserWarning(LaserOptionConfig[] curScenario) {
            foreach (LaserOptionConfig info in curScenario) {
                UpdateLaserEndpointsForScreenSize(info);

                var end1 = Instantiate<GameObject>(laserGhostPrefab);
                end1.transform.position = info.end1StartPos;
                end1.transform.rotation = info.end1Rotation;
                var end1Endpoint = end1.GetSafeComponent<LaserEndpoint>();
                end1Endpoint.SetIsDark(levelConfig.darknessEnabled, levelConfig.darknessShowLaserAlternativeImage);

                info.endGhost1 = end1Endpoint;

                var end2 = Instantiate<GameObject>(laserGhostPrefab);
                end2.transform.position = info.end2StartPos;
                end2.transform.rotation = info.end2Rotation;
                var end2Endpoint = end2.GetSafeComponent<LaserEndpoint>();
                end2Endpoint.SetIsDark(levelConfig.darknessEnabled, levelConfig.darknessShowLaserAlternativeImage);

                info.endGhost2 = end2Endpoint;

                var movement1 = end1.GetSafeComponent<MoveTo>();
                movement1.SetDestination(info.end1EndPos);
                var movement2 = end2.GetSafeComponent<MoveTo>();
                movement2.SetDestination(info.end2EndPos);

                info.endGhost1.isDangerous = false;
                info.endGhost2.isDangerous = false;
            }
        }

        /// <summary>
        /// Converts the option's viewport points to world end positions on the z = 0 plane, then
        /// puts each start position endpointMoveInDistance further out along the line. Example:
        /// ends at (-5,0) and (5,0) give direction (1,0) and, with the default 2, starts at (-7,0)
        /// and (7,0). The two endpoints are rotated 180 degrees apart so they face each other.
        /// </summary>
        private void UpdateLaserEndpointsForScreenSize(LaserOptionConfig info) {
            if (info.end1ScreenPoint.x == 0) {
                info.end1ScreenPoint.x += horizPadding;
            } else if (info.end1ScreenPoint.x == 1) {
                info.end1ScreenPoint.x -= horizPadding;
            }

            if (info.end1ScreenPoint.y == 0) {
                info.end1ScreenPoint.y += vertPadding;
            } else if (info.end1ScreenPoint.y == 1) {
                info.end1ScreenPoint.y -= vertPadding;
            }

            if (info.end2ScreenPoint.x == 0) {
                info.end2ScreenPoint.x += horizPadding;
            } else if (info.end2ScreenPoint.x == 1) {
                info.end2ScreenPoint.x -= horizPadding;
            }

            if (info.end2ScreenPoint.y == 0) {
                info.end2ScreenPoint.y += vertPadding;
            } else if (info.end2ScreenPoint.y == 1) {
                info.end2ScreenPoint.y -= vertPadding;
            }

            // The near clip plane serves as the viewport depth, and z is then dropped to 0.
            var end1EndPos = mainGameCamera.ViewportToWorldPoint(new Vector3(info.end1ScreenPoint.x, info.end1ScreenPoint.y, mainGameCamera.nearClipPlane));
            info.end1EndPos = new Vector3(end1EndPos.x, end1EndPos.y, 0f);

            var end2EndPos = mainGameCamera.ViewportToWorldPoint(new Vector3(info.end2ScreenPoint.x, info.end2ScreenPoint.y, mainGameCamera.nearClipPlane));
            info.end2EndPos = new Vector3(end2EndPos.x, end2EndPos.y, 0f);

            var laserDirection = (info.end2EndPos - info.end1EndPos).normalized;
            info.end1StartPos = info.end1EndPos + -1f * laserDirection * endpointMoveInDistance;
            info.end2StartPos = info.end2EndPos + laserDirection * endpointMoveInDistance;

            float angle = Util.GetAngle(new Vector2(laserDirection.x, laserDirection.y)) + 90f;
            info.end1Rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            info.end2Rotation = Quaternion.AngleAxis(angle + 180f, Vector3.forward);       
        }

        /// <summary>
        /// Every surviving endpoint becomes dangerous, but the beam is made only when both survive;
        /// it is placed at their midpoint, stretched to their distance and turned along their line.
        /// With one survivor that endpoint plays its sad danger sound; with none, nothing is
        /// spawned.
        /// </summary>
        private void SpawnLaser(LaserOptionConfig[] curScenario) {
            foreach (LaserOptionConfig info in curScenario) {
                bool shouldSpawnLaser = true;

                IList<LaserEndpoint> endpointsStillAlive = new List<LaserEndpoint>();
                if (info.endGhost1 != null && !info.endGhost1.gameObject.GetSafeComponent<EnemyBaseBehavior>().isKilled) {
                    info.endGhost1.MakeDangerous();
                    endpointsStillAlive.Add(info.endGhost1);
                } else {
                    shouldSpawnLaser = false;
                    NordeNex.Debug.Log(enableLogging, "LaserSpawner: EndGhost 1 was eaten");
                }
                if (info.endGhost2 != null && !info.endGhost2.gameObject.GetSafeComponent<EnemyBaseBehavior>().isKilled) {
                    info.endGhost2.MakeDangerous();
                    endpointsStillAlive.Add(info.endGhost2);
                } else {
                    shouldSpawnLaser = false;  
                    NordeNex.Debug.Log(enableLogging, "LaserSpawner: EndGhost 2 was eaten");
                }

                if (shouldSpawnLaser) {
                    var beam = Instantiate(laserPrefab);
                    info.laserBeam = beam.GetComponent<Laser>();
                    Vector3 laserSpawnPoint = (info.end1EndPos + info.end2EndPos) / 2f;
                    // Only x and y come from the midpoint; the prefab's own z is kept.
                    laserSpawnPoint.z = beam.transform.position.z;
                    beam.transform.position = laserSpawnPoint;

                    Vector3 diff = info.end2EndPos - info.end1EndPos;
                    float laserDistance = diff.magnitude;
                    float newLocalScaleY = laserDistance / laserBeamScaleFactor;  // 1.28 is the number of units of laser sprite per block
                    Vector3 tempScale = beam.transform.localScale;
                    tempScale.y = newLocalScaleY;
                    beam.transform.localScale = tempScale;

                    // Rotate to face start point
                    float angle = Util.GetAngle(new Vector2(diff.x, diff.y)) + 90f;
                    beam.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

                    UpdateDarknessMaskSettings(beam);
                } else {
                    if (endpointsStillAlive.Count == 1) {
                        endpointsStillAlive[0].PlaySadDangerousSound();
                    }
                }
            }
        }

        /// <summary>
        /// Sends each existing endpoint back to its start position and destroys the beam at once.
        /// The endpoints are destroyed 0.1 s after the move time read from the first existing
        /// endpoint's MoveTo. If neither endpoint exists the delay is -0.9 s and the callback has
        /// nothing to destroy.
        /// </summary>
        private void RemoveLaser(LaserOptionConfig[] curScenario) {
            foreach (LaserOptionConfig option in curScenario) {                
                float duration = -1f;
                if (option.endGhost1 != null) {
                    option.endGhost1.StopDangerSound();
                    var movement = option.endGhost1.gameObject.GetSafeComponent<MoveTo>();
                    movement.SetDestination(option.end1StartPos);
                    if (duration < 0) {
                        duration = movement.moveDuration;
                    }
                }
                if (option.endGhost2 != null) {
                    option.endGhost2.StopDangerSound();
                    var movement = option.endGhost2.gameObject.GetSafeComponent<MoveTo>();
                    movement.SetDestination(option.end2StartPos);
                    if (duration < 0) {
                        duration = movement.moveDuration;
                    }
                }           
                
                // Remove existing object
                if (option.laserBeam != null && option.laserBeam.gameObject != null) {
                    Destroy(option.laserBeam.gameObject);
                }

                Util.ExecuteCallbackAfterDelay(this, () => {
                    // Remove existing object
                    if (option.endGhost1 != null) {
                        Destroy(option.endGhost1.gameObject);
                    }
                    if (option.endGhost2 != null) {
                        Destroy(option.endGhost2.gameObject);
                    }
                }, duration + 0.1f);
            }
        }

        /// <summary>
        /// Does not clear curInfo, so a running event coroutine carries on through its remaining
        /// steps.
        /// </summary>
        public void RemoveCurrentLaser() {
            RemoveLaser(curInfo);
        }
    }
}
