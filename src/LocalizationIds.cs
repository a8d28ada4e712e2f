/*
 * Holds fixed string ids for localized text: a version label, a score label, five win-condition
 * descriptions and five matching progress texts. Each value equals its field name except the first
 * two. The fields are static but not readonly, so any code can reassign them.
 */
using UnityEngine;

namespace NordeNex
{
    public class LocalizationIds
    {
        public static string versionStringId = "clientVersion";
        public static string scoreStringId = "scoreLabel";

        public static string winConditionPoints = "winConditionPoints";
        public static string winConditionTime = "winConditionTime";
        public static string winConditionAnyEnemyCount = "winConditionAnyEnemyCount";
        public static string winConditionSpecificEnemyCount = "winConditionSpecificEnemyCount";
        public static string winConditionReachSize = "winConditionReachSize";

        public static string winProgressPoints = "winProgressPoints";
        public static string winProgressTime = "winProgressTime";
        public static string winProgressAnyEnemyCount = "winProgressAnyEnemyCount";
        public static string winProgressSpecificEnemyCount = "winProgressSpecificEnemyCount";
        public static string winProgressReachSize = "winProgressReachSize";
    }
}
