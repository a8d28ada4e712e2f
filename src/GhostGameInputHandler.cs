/*
 * Handles per-frame player input for a running game: advancing from the game-over and game-won
 * states, and pausing. It also handles the pause menu's Resume and Quit selections. The checks are
 * tried in order and at most one state's input is handled per frame. Pausing and unpausing both
 * change Time.timeScale, the play-time stopwatch, the UI and the paused flag, then notify every
 * subscriber with true or false. When leaving a game, endless runs return to the start screen
 * (after a game over, through the leaderboard) and level runs return to the world map.
 */
using Fungus;
using UnityEngine;
using System;
using System.Linq;
using Rewired;
using System.Collections.Generic;

namespace NordeNex
{
    public class GhostGameInputHandler
    {
        /// <summary>
        /// This is shared with GhostGameManager and GhostGameRunningHandler. Closing or stopping
        /// the game goes through it.
        /// </summary>
        GhostGameStartStopHandler gameStartStopHandler;
        /// <summary>
        /// Holds whether the game was paused at the end of the previous HandleInput. A Pause
        /// release is acted on only when this is false, so a release in the first frame after
        /// unpausing cannot pause again.
        /// </summary>
        bool isPrevFramePaused = false;
        /// <summary>
        /// Callbacks run in subscription order. They receive true on pause and false on resume or
        /// on nothing when quitting.
        /// </summary>
        IList<Action<bool>> pauseEventSubscribers = new List<Action<bool>>();

        public GhostGameInputHandler(GhostGameStartStopHandler gameStartStopHandler, MenuNavigation pauseGameMenu)
        {
            this.gameStartStopHandler = gameStartStopHandler;
            pauseGameMenu.selectionCallback = this.PauseGameMenuButtonSelectedCallback;
        }

        /// <summary>
        /// Always read through the manager, so it reflects whatever game is current at call time.
        /// </summary>
        CurrentGameValues curGame { get { return GhostGameManager.Instance.curGame; } }

        public void SubscribeToPauseEvent(Action<bool> callback)
        {
            pauseEventSubscribers.Add(callback);
        }

        // This is called every frame from the game manager's Update
        public void HandleInput()
        {

            // Game over is checked first, then game won, then pausing. Only the first true
            // condition is handled this frame.
            if (GlobalStateManager.Instance.CanProceedFromGameOver())
            {

                // Allow player to advance after death
                if (InputManager.Instance.GetButtonUp(ButtonIds.Confirm))
                {
                    GlobalStateManager.Instance.isGameOver = false;
                    gameStartStopHandler.CloseGame();

                    // display the leaderboard before going to the start screen.
                    if (curGame.levelConfig.endlessModeEnabled)
                    {
                        // The best endless result is only raised, never lowered. With a stored
                        // best of 3, a run reaching 5 saves 5, and a run reaching 2 leaves 3.
                        int bestEndlessFlowerGrowth = StorageManager.GetBestEndlessFlowerGrowth();
                        if (curGame.endlessModeAntlerLevel > bestEndlessFlowerGrowth)
                        {
                            StorageManager.SetBestEndlessFlowerGrowth(curGame.endlessModeAntlerLevel);
                        }
                        AntlerGrowthBehavior.RefreshAll();
                        // Saving and refreshing antlers happen before this call, so the
                        // leaderboard shown with the score uses the updated storage.
                        GameSceneManager.Instance.ShowStartScreen(showLeaderboard: true, gameScore: curGame.score);
                    }
                    else
                    {
                        WorldMapManager.Instance.TransitionToMap();
                    }
                }
            }
            else if (GlobalStateManager.Instance.CanProceedFromGameWon())
            {
                // Allow player to advance after win
                if (InputManager.Instance.GetButtonUp(ButtonIds.Confirm))
                {
                    GlobalStateManager.Instance.isGameWon = false;
                    gameStartStopHandler.CloseGame();
                    WorldMapManager.Instance.TransitionToMap();
                }
            }
            else if (GlobalStateManager.Instance.CanPauseGame())
            {
                if (InputManager.Instance.GetButtonUp(ButtonIds.Pause))
                {
                    // The stopwatch is stopped and timeScale set to 0. Play time then excludes
                    // paused time, and frame-time-scaled movement halts until Resume sets
                    // timeScale back to 1.
                    if (!isPrevFramePaused)
                    {
                        Telemetry.LogEvent(TelemetryCategory.Gameplay, "Pausing game");
                        GlobalStateManager.Instance.isGamePaused = true;
                        curGame.playTimeStopwatch.Stop();
                        UIManager.Instance.PauseGame();
                        Time.timeScale = 0;
                        foreach (var callback in pauseEventSubscribers)
                        {
                            callback(true);
                        }
                    }
                }
            }
            
            // Recorded after all handling, so the next frame compares against this frame's final
            // paused state.
            isPrevFramePaused = GlobalStateManager.Instance.IsGamePaused();
        }

        public bool PauseGameMenuButtonSelectedCallback(int buttonIndex)
        {
            // Index 0 and -1 both resume. This mirrors the pause steps in reverse order and
            // restarts the stopwatch where it stopped.
            if (buttonIndex == 0 || buttonIndex == -1)
            {
                Telemetry.LogEvent(TelemetryCategory.Gameplay, "Unpausing game");
                Time.timeScale = 1;
                UIManager.Instance.UnpauseGame();
                curGame.playTimeStopwatch.Start();
                GlobalStateManager.Instance.isGamePaused = false;
                foreach (var callback in pauseEventSubscribers)
                {
                    callback(false);
                }
            }
            else if (buttonIndex == 1)
            {
                // The elapsed time is logged before anything is closed, while the stopwatch still
                // holds this run's play time.
                Telemetry.LogEvent(TelemetryCategory.Gameplay, "Quitting game from pause menu. Playtime: {0}", curGame.playTimeStopwatch.Elapsed.ToSimpleString());
                curGame.isQuit = true;
                UIManager.Instance.UnpauseGame();
                GlobalStateManager.Instance.isGameActive = false;
                GlobalStateManager.Instance.isGamePaused = false;
                Time.timeScale = 1;
                // StopGame runs before CloseGame on this path. The game-over and game-won paths
                // call only CloseGame.
                gameStartStopHandler.StopGame();
                gameStartStopHandler.CloseGame();
                if (curGame.levelConfig.endlessModeEnabled)
                {
                    GameSceneManager.Instance.ShowStartScreen();
                }
                else
                {
                    WorldMapManager.Instance.TransitionToMap();    
                }
            }
            return true;
        }
    }
}
