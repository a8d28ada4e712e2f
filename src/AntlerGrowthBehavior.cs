/*
 * Shows or hides groups of antler objects based on a growth amount. The amount comes from this
 * component's endless-mode counter, or outside endless mode from saved progress picked by a config
 * flag. UpdateAntlers runs on Start and whenever RefreshAll or IncrementAntlerForEndless calls it,
 * and returns the transforms that went from hidden to shown. Endless play calls
 * ResetForEndlessMode once, then IncrementAntlerForEndless per step, with HasAnotherEndlessLevel
 * telling when the last threshold has been reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

namespace NordeNex {

    public class AntlerGrowthBehavior : MonoBehaviour {

        /// <summary>
        /// Each level is tested on its own, so every level whose growthLevel is at or below the
        /// growth amount is shown; order only matters to HasAnotherEndlessLevel, which treats the
        /// last entry as the top level.
        /// </summary>
        public AntlerGrowthLevel[] levels;
        public AudioClipSettings newFlowerSound;

        [Header("Runtime")]
        public bool isEndlessMode;
        public int endlessModeAntlerLevel;

        private void Start() {
            UpdateAntlers();
        }

        /// <summary>
        /// Example: growth 3 with levels at 0, 2 and 5 shows the items of the first two levels and
        /// hides the third's. An item is reported as newly shown only if it was inactive before
        /// this call, which is why the check comes before SetActive.
        /// </summary>
        public IList<Transform> UpdateAntlers() {
            int growthAmount = 0;
            if (isEndlessMode) {
                growthAmount = endlessModeAntlerLevel;
            } else {
                if (Config.game.menuFlowersUseEndlessMode) {
                    growthAmount = StorageManager.GetBestEndlessFlowerGrowth();
                } else {
                    growthAmount = StorageManager.GetCurrentFlowerGrowth();
                }
            }

            var newlyShownItems = new List<Transform>();

            foreach (AntlerGrowthLevel antlerLevel in levels) {
                bool shouldBeVisible = growthAmount >= antlerLevel.growthLevel;

                foreach (GameObject go in antlerLevel.items) {
                    if (shouldBeVisible && !go.activeInHierarchy) {
                        newlyShownItems.Add(go.transform);
                    }

                    go.SetActive(shouldBeVisible);
                }
            }

            return newlyShownItems;
        }

        public static void RefreshAll() {
            var antlers = FindObjectsOfType<AntlerGrowthBehavior>();
            foreach (var antler in antlers) {
                antler.UpdateAntlers();

                Debug.Log("Refreshing antlers for \"{0}\"", antler.gameObject.GetFullName());
            }
        }

        public void ResetForEndlessMode() {
            isEndlessMode = true;
            endlessModeAntlerLevel = 0;
        }

        public IList<Transform> IncrementAntlerForEndless() {
            endlessModeAntlerLevel += 1;
            AudioManager.Instance.PlayOneShot(newFlowerSound, true);
            return UpdateAntlers();
        }

        public bool HasAnotherEndlessLevel() {
            bool hasAnotherLevel = endlessModeAntlerLevel < levels[levels.Length - 1].growthLevel;
            return hasAnotherLevel;
        }
    }
    
    [System.Serializable]
    public class AntlerGrowthLevel {
        public int growthLevel;
        public GameObject[] items;
    }

}
