/*
 * Fires one animator trigger when a 2D collider carrying PlayerBehavior enters this object's
 * trigger, and another when it leaves. Other colliders are ignored, and each trigger name is used
 * exactly as set in the inspector.
 */
using UnityEngine;

namespace NordeNex
{
    public class SightTriggerBehavior : MonoBehaviour
    {
        public Animator myAnimator;
        public string TargetInSightTigger;
        public string TargetGoneTrigger;

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.GetComponent<PlayerBehavior>() != null)
            {
                myAnimator.SetTrigger(TargetInSightTigger);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.GetComponent<PlayerBehavior>() != null)
            {
                myAnimator.SetTrigger(TargetGoneTrigger);
            }
        }

    }
}
