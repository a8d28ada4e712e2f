/*
 * Holds the game's screen and play-state flags as public fields on one instance that other code
 * reaches through Instance, and turns them into permission queries.
 */
using UnityEngine;

namespace NordeNex
{
    public class GlobalStateManager : MonoBehaviour
    {
        /// Singleton
        public static GlobalStateManager Instance;

        public bool isStartScreenOpen;
        public bool isWorldMapOpen;
        public bool isSettingUpGame;
        public bool isGameActive;
        public bool isGamePaused;
        public bool isShowingDeathAnim;
        public bool isGameOver;
        public bool isShowingWinningAnimation;
        public bool isGameWon;
        public bool isInEndlessResetTransition;

        private void Awake()
        {
            // Instance stays null until this component's Awake runs; a later instance would
            // replace it.
            Instance = this;
        }

        public bool IsOnStartScreen()
        {
            return isStartScreenOpen;
        }

        public bool CanNavigateWorldMap()
        {
            return isWorldMapOpen;
        }

        public bool CanStartLevel()
        {
            return isWorldMapOpen;
        }

        public bool CanPlayerMove()
        {
            // Movement needs an active game that is neither paused nor in the endless reset
            // transition; for example, an active but paused game gives false.
            if (isGameActive)
            {
                if (isGamePaused || isInEndlessResetTransition)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public bool CanPauseGame()
        {
            // Same rule as CanPlayerMove, so pausing is refused during the endless reset
            // transition.
            if (isGameActive)
            {
                if (isGamePaused || isInEndlessResetTransition)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public bool CanUnpauseGame()
        {
            return isGamePaused;
        }

        public bool IsGamePaused()
        {
            return isGamePaused;
        }

        public bool CanPlayerWin()
        {
            // Only isGameActive decides this, and both PlayerLost and a campaign win clear it.
            return isGameActive;
        }

        public bool CanProceedFromGameOver()
        {
            return isGameOver;
        }

        public bool CanProceedFromGameWon()
        {
            return isGameWon;
        }
    }
}
