/*
 * Base class for weather events. Each subclass names itself, starts with StartEvent, which returns
 * how long the event should last, and stops with StopEvent, where hardStop asks for immediate
 * cleanup. levelConfig reads the current game's level config, or gives null when there is no
 * manager or current game.
 */
using UnityEngine;

namespace NordeNex
{
    public abstract class WeatherEvent : MonoBehaviour
    {
        protected LevelConfigSO levelConfig
        {
            get
            {
                // this error check is to prevent error spam after death
                if (GhostGameManager.Instance == null || GhostGameManager.Instance.curGame == null)
                {
                    return null;
                }

                return GhostGameManager.Instance.curGame.levelConfig;
            }
        }

        public bool enableLogging;

        public abstract string GetEventName();
        public abstract float StartEvent();
        public abstract void StopEvent(bool hardStop);
    }
}
