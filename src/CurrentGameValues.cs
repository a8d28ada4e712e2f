using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace NordeNex
{
    [Serializable]
    public class CurrentGameValues
    {
        public string levelStorageId;
        public LevelConfigSO levelConfig;
        public PlayerBehavior player;
        public Stopwatch playTimeStopwatch;
        public int score;

        // This value gets accumulated, and when it gets higher than 1, then we power the player up
        public float superchargeFill;
        /// <summary>
        /// Each instance gets a new identifier at construction.
        /// </summary>
        public Guid gameId = Guid.NewGuid();

        /// <summary>
        /// Counts enemies per type; a type with no entry is absent rather than zero.
        /// </summary>
        public IDictionary<EnemyType, int> specificEnemyCount = new Dictionary<EnemyType, int>();
        public int totalEnemyCount;

        // Runtime states that may be of use to enemies and levels
        public bool hasShield;
        public bool isRecovering;
        public float recoveryEndTime;
        public bool hasSupercharge;
        public float fastSpeedStartTime;

        // This is just for endless mode right now
        public bool checkIfInsideTriggers;

        // These are for saving the endless mode room when quitting.
        public int endlessModeTierIndex;
        public int endlessModeTierCompletions;
        public int endlessModeAntlerLevel;

		public bool isQuit;
    }
}
