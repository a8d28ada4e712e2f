using System;
using UnityEngine;

namespace NordeNex
{
    [Serializable]
    public class LeaderboardData
    {
        public LeaderboardEntry[] rankings;
    }

    // we really didn't want lists here because
    // a) it has to be serialized (can't send to JsonUtility otherwise)
    // b) it may end up circular and explode (UnityJson doesn't go infinitely)
    [Serializable]
    public class LeaderboardEntry
    {
        public bool hasValue;
        public string name;
        public int score;
        public string date;

        public LeaderboardEntry()
        {
        }

        public LeaderboardEntry(string name, int score, string date)
        {
            this.hasValue = true;
            this.name = name;
            this.score = score;
            this.date = date;
        }
    }
}
