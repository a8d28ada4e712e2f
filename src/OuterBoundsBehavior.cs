/*
 * Destroys any object entering this trigger that has an EnemyBaseBehavior, Raindrop or
 * SlowProjectile component; other colliders pass through untouched.
 */
using UnityEngine;
using Rewired;

namespace NordeNex {
    public class OuterBoundsBehavior : MonoBehaviour {

        void OnTriggerEnter2D(Collider2D other) {
            if (other.gameObject.GetComponent<EnemyBaseBehavior>() != null
                || other.gameObject.GetComponent<Raindrop>() != null
                || other.gameObject.GetComponent<SlowProjectile>() != null) {
                Destroy(other.gameObject);
            }
        }
    }

}
