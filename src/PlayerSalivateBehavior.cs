/*
 * Switches the player's mouth to the tongue state when a collider carrying EnemyBaseBehavior
 * enters this trigger, and back to happy when it leaves, through PlayerBehavior.Instance.
 */
using UnityEngine;

namespace NordeNex
{
    public class PlayerSalivateBehavior : MonoBehaviour
    {

        public bool enableLogging;

        void OnTriggerEnter2D(Collider2D other)
        {
            if (IsEnemy(other.gameObject))
            {
                Debug.Log(enableLogging, "PlayerSalivateBehavior: Enemy enter");
                PlayerBehavior.Instance.SetPlayerAnimationState(PlayerBehavior.mouthStateTongue);
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (IsEnemy(other.gameObject))
            {
                Debug.Log(enableLogging, "PlayerSalivateBehavior: Enemy exit");
                PlayerBehavior.Instance.SetPlayerAnimationState(PlayerBehavior.mouthStateHappy);
            }
        }

        /// <summary>
        /// Only the GameObject's own components are checked, not those of its parents or children.
        /// </summary>
        bool IsEnemy(GameObject other)
        {
            return other.gameObject.GetComponent<EnemyBaseBehavior>() != null;
        }
    }
}
