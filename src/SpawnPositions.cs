/*
 * Pairs a player spawn id with the Transform that marks where that spawn is.
 */
using UnityEngine;

namespace NordeNex
{
    [System.Serializable]
    public class SpawnPositions
    {
        public PlayerSpawnPosition id;
        public Transform position;
    }

}
